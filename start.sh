#!/usr/bin/env bash
# Starts the program: installs what a fresh machine lacks, builds, starts MariaDB and the SQL Server stand-in (stubs/),
# installs the database with USLClinet when it is not there yet, and serves web/ with mono-fastcgi-server4 behind nginx.
# Usage: ./start.sh [stop]
set -euo pipefail
cd "$(dirname "$0")"
root="$(pwd)"
. web/settings.env
. stubs/settings.env
run="$root/web/.run"
stop_web() { for name in nginx fastcgi; do [ -f "$run/$name.pid" ] && kill "$(cat "$run/$name.pid")" 2>/dev/null || true; done; }
if [ "${1:-}" = "stop" ]; then
  stop_web
  stubs/standin.sh stop
  exit 0
fi
./build.sh
stubs/standin.sh start
if [ -z "$(mysql -N -e "SHOW DATABASES LIKE '$DB_NAME'")" ]; then
  (cd USLClinet/bin/Debug/net48 &&
   mono USLClinet.exe "$STANDIN_ADDRESS,$STANDIN_PORT" "$DB_NAME" "$DB_USER" "$DB_PASS" "$ADMIN_USER" "$ADMIN_PASS" DbLayer/Db.sql)
fi
mkdir -p web/bin "$run"
cp Backend/bin/Debug/net48/VelvoDex.Backend.dll Velvodex.Web.UI.WebControls/bin/Debug/net48/Velvodex.Web.UI.WebControls.dll web/bin/
stop_web
sleep 1
LANG=C.UTF-8 nohup fastcgi-mono-server4 /applications=/:"$root/web" /socket=tcp:127.0.0.1:"$FASTCGI_PORT" >"$run/fastcgi.log" 2>&1 &
echo $! >"$run/fastcgi.pid"
for _ in $(seq 30); do (exec 3<>"/dev/tcp/127.0.0.1/$FASTCGI_PORT") 2>/dev/null && break; sleep 1; done
cat >"$run/nginx.conf" <<CONF
daemon on;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
  access_log off;
  client_body_temp_path $run;
  server {
    listen $WEB_ADDRESS:$WEB_PORT;
    root $root/web;
    location / {
      index Default.aspx;
      fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_index Default.aspx;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
nginx -c "$run/nginx.conf" -p "$run"
echo "VelvoDex: http://$WEB_ADDRESS:$WEB_PORT/Default.aspx"
