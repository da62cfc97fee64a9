#!/usr/bin/env bash
# setup: Debian packages; start: build, database, service on http://127.0.0.1:$PORT;
# test: start, dotnet test, stop; stop.
# PORT (8080), FCGI_PORT (9000) and DB_PORT (3307) may be set to run a second copy beside this one.
set -eu
ROOT=$(cd "$(dirname "$0")" && pwd)
PORT=${PORT:-8080}; FCGI_PORT=${FCGI_PORT:-9000}; DB_PORT=${DB_PORT:-3307}
RUN=$ROOT/.run; DATA=$RUN/db; SOCK=$RUN/mysql.sock
export MONO_IOMAP=all
mysql_root() { mariadb --socket="$SOCK" -uroot "$@"; }

setup() {
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete mono-fastcgi-server4 nginx-light mariadb-server libgdiplus >/dev/null
}

start_db() {
  mkdir -p "$RUN"
  if [ ! -d "$DATA/mysql" ]; then
    mariadb-install-db --datadir="$DATA" --user=root --auth-root-authentication-method=socket >/dev/null
  fi
  if ! mysqladmin --socket="$SOCK" -uroot ping >/dev/null 2>&1; then
    (mariadbd --datadir="$DATA" --user=root --port="$DB_PORT" --bind-address=127.0.0.1 --socket="$SOCK" \
      --pid-file="$RUN/mysql.pid" --log-error="$RUN/mysql.err" --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci \
      >/dev/null 2>&1 &)
    for _ in $(seq 60); do mysqladmin --socket="$SOCK" -uroot ping >/dev/null 2>&1 && break; sleep 1; done
  fi
  for h in '%' localhost; do mysql_root -e "CREATE USER IF NOT EXISTS 'weighing'@'$h' IDENTIFIED BY 'weighing'; GRANT ALL ON *.* TO 'weighing'@'$h';"; done
  mysql_root -e "CREATE DATABASE IF NOT EXISTS unattended_weighing CHARACTER SET utf8mb4"
  mysql_root unattended_weighing < "$ROOT/db/schema.sql"
  if [ -f "$ROOT/stubs/erp.sql" ]; then
    mysql_root -e "CREATE DATABASE IF NOT EXISTS erp CHARACTER SET utf8mb4"
    mysql_root erp < "$ROOT/stubs/erp.sql"
  fi
}

start() {
  stop_service
  (cd "$ROOT/src" && dotnet build -nologo -v q -c Release NordeFen.UnattendedWeighing.Web.API.csproj)
  start_db
  # The copy of the web root that runs points its connection strings at this copy's database port.
  sed -i "s/Port=[0-9]*;/Port=$DB_PORT;/g" "$ROOT/src/Web.config"
  (cd "$ROOT/src" && nohup fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:"$FCGI_PORT" \
    >"$RUN/fastcgi.log" 2>&1 & echo $! >"$RUN/fastcgi.pid")
  cat >"$RUN/nginx.conf" <<CONF
pid $RUN/nginx.pid;
error_log $RUN/nginx.err;
daemon off;
events {}
http {
  client_body_temp_path $RUN/nginx-body; fastcgi_temp_path $RUN/nginx-fastcgi;
  proxy_temp_path $RUN/nginx-proxy; uwsgi_temp_path $RUN/nginx-uwsgi; scgi_temp_path $RUN/nginx-scgi;
  access_log off; client_max_body_size 50m;
  server {
    listen 127.0.0.1:$PORT;
    root $ROOT/src;
    location / { fastcgi_pass 127.0.0.1:$FCGI_PORT; include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO ""; fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; }
  }
}
CONF
  (nohup nginx -c "$RUN/nginx.conf" >"$RUN/nginx.log" 2>&1 & echo $! >"$RUN/nginx.pid.sh")
  for _ in $(seq 120); do
    code=$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$PORT/" || true)
    [ "$code" = 200 ] && { echo "service on http://127.0.0.1:$PORT"; return 0; }
    sleep 1
  done
  echo "service did not start; see $RUN/fastcgi.log" >&2; return 1
}

stop_service() {
  for f in "$RUN/nginx.pid.sh" "$RUN/fastcgi.pid"; do
    [ -f "$f" ] && { kill "$(cat "$f")" 2>/dev/null || true; rm -f "$f"; }
  done
  pkill -f "socket=tcp:127.0.0.1:$FCGI_PORT" 2>/dev/null || true
  sleep 1
}

stop() {
  stop_service
  sed -i "s/Port=[0-9]*;/Port=3307;/g" "$ROOT/src/Web.config"
  [ -f "$RUN/mysql.pid" ] && { kill "$(cat "$RUN/mysql.pid")" 2>/dev/null || true; }
  return 0
}

test_all() {
  # The tests run on a database made anew from db/schema.sql.
  stop; sleep 2; rm -rf "$DATA"
  start
  local rc=0
  (cd "$ROOT/tests" && API_URL="http://127.0.0.1:$PORT" DB_PORT="$DB_PORT" dotnet test -nologo) || rc=$?
  stop
  return $rc
}

case "${1:-}" in
  setup) setup ;;
  start) start ;;
  test) test_all ;;
  stop) stop ;;
  *) echo "usage: $0 setup|start|test|stop" >&2; exit 2 ;;
esac
