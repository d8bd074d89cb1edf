// Included by the workflow form beside ../js/public.js, which holds the functions it calls.
