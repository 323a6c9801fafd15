#!/usr/bin/env bash
# Stand-in for SQL Server (not the real product): starts MariaDB and the TDS stand-in in front of it,
# or stops both. Usage: stubs/standin.sh start|stop
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
. "$here/settings.env"
pidfile="$here/SqlServerStandIn/standin.pid"
case "${1:-start}" in
start)
  service mariadb start >/dev/null
  for _ in $(seq 30); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
  mysql -e "CREATE USER IF NOT EXISTS '$ADMIN_USER'@'%' IDENTIFIED BY '$ADMIN_PASS';
            ALTER USER '$ADMIN_USER'@'%' IDENTIFIED BY '$ADMIN_PASS';
            GRANT ALL PRIVILEGES ON *.* TO '$ADMIN_USER'@'%' WITH GRANT OPTION;"
  if [ -f "$pidfile" ] && kill -0 "$(cat "$pidfile")" 2>/dev/null; then exit 0; fi
  dotnet build "$here/SqlServerStandIn" -c Release -o "$here/SqlServerStandIn/out" -v q -nologo >/dev/null
  nohup dotnet "$here/SqlServerStandIn/out/SqlServerStandIn.dll" "$STANDIN_ADDRESS" "$STANDIN_PORT" "$MARIADB_HOST" "$MARIADB_PORT" \
    >"$here/SqlServerStandIn/standin.log" 2>&1 &
  echo $! >"$pidfile"
  for _ in $(seq 30); do (exec 3<>"/dev/tcp/$STANDIN_ADDRESS/$STANDIN_PORT") 2>/dev/null && exit 0; sleep 1; done
  echo "the SQL Server stand-in did not start: $here/SqlServerStandIn/standin.log" >&2; exit 1 ;;
stop)
  if [ -f "$pidfile" ]; then kill "$(cat "$pidfile")" 2>/dev/null || true; rm -f "$pidfile"; fi
  service mariadb stop >/dev/null ;;
*) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
