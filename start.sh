#!/usr/bin/env bash
# Starts the site on http://127.0.0.1:8080/: PostgreSQL (database loaded from db/ when missing),
# the SMTP server on 127.0.0.1:25 (each message kept under mail/new/), fastcgi-mono-server4 and nginx.
#   ./start.sh          build and start
#   ./start.sh --fresh  the same, on a fresh database (drops the site's database first)
#   ./start.sh stop     stop the SMTP server, the web host and nginx
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
run="$root/.run"
mkdir -p "$run" "$root/content" "$root/mail/tmp" "$root/mail/new" "$root/mail/cur"

stop() {
  for name in nginx mono smtp; do
    if [ -f "$run/$name.pid" ]; then
      kill "$(cat "$run/$name.pid")" 2>/dev/null || true
      rm -f "$run/$name.pid"
    fi
  done
  sleep 1
}

wait_port() {
  for _ in $(seq 1 "$2"); do
    (echo > "/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
    sleep 1
  done
  echo "nothing listens on port $1; see $run/*.log" >&2
  return 1
}

if [ "${1:-}" = "stop" ]; then stop; echo "stopped"; exit 0; fi
stop

if [ "${SKIP_BUILD:-}" != "1" ]; then
  dotnet build "$root/src/ZalmeTra.App.csproj" -nologo -v q
fi
# The NHibernate mapping cache is rebuilt from the mappings at the first request.
rm -f "$root/src/bin/configuration.serialized"

# PostgreSQL: Debian's cluster, with the site's role and database.
pg_lsclusters -h | grep -q . || pg_createcluster 15 main
pg_ctlcluster 15 main start 2>/dev/null || true
wait_port 5432 30
psql_admin() { su postgres -c "psql -q -v ON_ERROR_STOP=1 $*"; }
if [ "${1:-}" = "--fresh" ]; then
  psql_admin "-c 'DROP DATABASE IF EXISTS welvirio'"
fi
if ! su postgres -c "psql -tAc \"SELECT 1 FROM pg_roles WHERE rolname='welvirio'\"" | grep -q 1; then
  psql_admin "-c \"CREATE ROLE welvirio LOGIN PASSWORD 'welvirio'\""
fi
if ! su postgres -c "psql -tAc \"SELECT 1 FROM pg_database WHERE datname='welvirio'\"" | grep -q 1; then
  psql_admin "-c 'CREATE DATABASE welvirio OWNER welvirio'"
  PGPASSWORD=welvirio psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U welvirio -d welvirio -f "$root/db/schema.sql" >/dev/null
  PGPASSWORD=welvirio psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U welvirio -d welvirio -f "$root/db/reports.sql" >/dev/null
  PGPASSWORD=welvirio psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U welvirio -d welvirio -f "$root/db/data.sql" >/dev/null
fi

# SMTP: every message the site sends lands in mail/new/ (Maildir).
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:25 -c aiosmtpd.handlers.Mailbox "$root/mail" > "$run/smtp.log" 2>&1 &
echo $! > "$run/smtp.pid"

# The web host, from src/ so that ContentFolderRootPath (../content) is the checkout's content/.
cd "$root/src"
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:9000 \
  /printlog=true > "$run/mono.log" 2>&1 &
echo $! > "$run/mono.pid"

cat > "$run/nginx.conf" <<CONF
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
  include /etc/nginx/mime.types;
  access_log $run/nginx-access.log;
  client_max_body_size 50m;
  client_body_temp_path $run/body;
  fastcgi_temp_path $run/fastcgi;
  proxy_temp_path $run/proxy;
  uwsgi_temp_path $run/uwsgi;
  scgi_temp_path $run/scgi;
  server {
    listen 127.0.0.1:8080;
    location /content/ { alias $root/content/; }
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_read_timeout 300;
      fastcgi_pass 127.0.0.1:9000;
    }
    root $root/src;
  }
}
CONF
nginx -c "$run/nginx.conf" -p "$run"
wait_port 9000 60
wait_port 8080 30
# The first request builds the NHibernate mapping cache in src/bin/, which restarts the site once;
# make that happen now rather than in a visitor's first session.
curl -s -o /dev/null http://127.0.0.1:8080/Login.aspx || true
sleep 3
curl -s -o /dev/null http://127.0.0.1:8080/Login.aspx || true
echo "The site is on http://127.0.0.1:8080/ (sign in at /Login.aspx); mail lands in $root/mail/new/."
echo "Stop it with: $root/start.sh stop"
