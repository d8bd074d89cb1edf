#!/usr/bin/env bash
# Starts a private MariaDB server on 127.0.0.1 (stands in for SQL Server) and loads db/schema.sql
# into the database "hrms". Data and socket live under db/data and db/run; port: $HRMS_DB_PORT or 3307.
# Run again, it reloads the schema into a fresh database.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
port=${HRMS_DB_PORT:-3307}
data=$here/data
run=$here/run
sock=$run/mysqld.sock
mkdir -p "$run"
chown mysql:mysql "$run" 2>/dev/null || true
if [ ! -d "$data/mysql" ]; then
  mkdir -p "$data"; chown mysql:mysql "$data" 2>/dev/null || true
  mariadb-install-db --user=mysql --datadir="$data" --auth-root-authentication-method=normal \
    --lower-case-table-names=1 >"$run/install.log" 2>&1
fi
if ! mariadb-admin --socket="$sock" -uroot ping >/dev/null 2>&1; then
  mariadbd --no-defaults --user=mysql --datadir="$data" --socket="$sock" --port="$port" \
    --bind-address=127.0.0.1 --lower-case-table-names=1 --character-set-server=utf8mb4 \
    --collation-server=utf8mb4_general_ci --log-bin-trust-function-creators=1 \
    --sql-mode=PIPES_AS_CONCAT,STRICT_TRANS_TABLES,NO_ENGINE_SUBSTITUTION \
    --pid-file="$run/mysqld.pid" --log-error="$run/error.log" &
  for i in $(seq 1 60); do
    mariadb-admin --socket="$sock" -uroot ping >/dev/null 2>&1 && break
    sleep 1
  done
fi
mariadb --socket="$sock" -uroot <<SQL
CREATE USER IF NOT EXISTS 'hrms'@'127.0.0.1' IDENTIFIED BY 'hrms';
GRANT ALL ON *.* TO 'hrms'@'127.0.0.1';
DROP DATABASE IF EXISTS hrms;
CREATE DATABASE hrms CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
SQL
mariadb --socket="$sock" -uroot hrms < "$here/schema.sql"
echo "MariaDB on 127.0.0.1:$port, database hrms loaded"
