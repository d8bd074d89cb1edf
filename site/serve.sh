#!/usr/bin/env bash
# Builds the module, starts the database (db/start.sh: a fresh schema), loads the example data
# (site/demo.sql) and serves the site: fastcgi-mono-server4 (ASP.NET under Mono) on 127.0.0.1:9090 behind
# nginx on http://127.0.0.1:$HRMS_WEB_PORT (8090). The site runs from out/site (site/ plus bin/ and the
# database port $HRMS_DB_PORT, default 3307). Ctrl-C stops both servers; the database keeps running.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
port=${HRMS_WEB_PORT:-8090}
fcgi=${HRMS_FCGI_PORT:-9090}
cd "$root"
if ! command -v fastcgi-mono-server4 >/dev/null || ! command -v nginx >/dev/null; then
  apt-get update -qq && apt-get install -y -qq mono-fastcgi-server4 nginx >/dev/null
fi
dotnet build WorkflowBF.csproj -nologo -v q
bash db/start.sh
mariadb --socket=db/run/mysqld.sock -uroot hrms < site/demo.sql

out=$root/out
rm -rf "$out/site" && mkdir -p "$out/site/bin" "$out/nginx"
cp -r site/. "$out/site/"
rm -f "$out/site/serve.sh" "$out/site/demo.sql"
cp bin/Debug/net48/*.dll "$out/site/bin/"
sed -i "s/Port=3307;/Port=${HRMS_DB_PORT:-3307};/; s|http://127.0.0.1:8090|http://127.0.0.1:$port|" "$out/site/Web.config"
cat > "$out/nginx/nginx.conf" <<CONF
user root;
worker_processes 1;
daemon off;
pid $out/nginx/nginx.pid;
error_log $out/nginx/error.log;
events { }
http {
  include /etc/nginx/mime.types;
  charset utf-8;
  access_log $out/nginx/access.log;
  client_body_temp_path $out/nginx/body;
  fastcgi_temp_path $out/nginx/fastcgi;
  proxy_temp_path $out/nginx/proxy;
  uwsgi_temp_path $out/nginx/uwsgi;
  scgi_temp_path $out/nginx/scgi;
  server {
    listen 127.0.0.1:$port;
    root $out/site;
    location = / { return 302 /Login.aspx; }
    location ~ (^/bin/|\.config$|\.asax$) { return 404; }
    location ~ \.aspx$ {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$fcgi;
    }
  }
}
CONF
fastcgi-mono-server4 --applications=/:"$out/site" --socket=tcp:127.0.0.1:$fcgi --logfile="$out/fastcgi.log" --printlog &
mono=$!
trap 'kill $mono 2>/dev/null' EXIT
echo "Serving http://127.0.0.1:$port/ (sign in: /Login.aspx?account=max)"
nginx -c "$out/nginx/nginx.conf"
