#!/usr/bin/env bash
# Starts the notice page on 127.0.0.1: MariaDB (when it isn't running), the database and its user, db/,
# the build, fastcgi-mono-server4 and nginx in front of it. Prints the page's address.
set -euo pipefail
cd "$(dirname "$0")"
PORT=${PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
RUN=$PWD/.run
mkdir -p "$RUN"

mysqladmin ping >/dev/null 2>&1 || service mariadb start >/dev/null
mysql -uroot <<'SQL'
CREATE DATABASE IF NOT EXISTS noticedisplay;
CREATE USER IF NOT EXISTS 'noticedisplay'@'localhost' IDENTIFIED BY 'noticedisplay';
GRANT ALL ON noticedisplay.* TO 'noticedisplay'@'localhost';
SQL
mysql -uroot noticedisplay < db/schema.sql
mysql -uroot noticedisplay < db/notices.sql

dotnet build src/NoticeDisplay.csproj -nologo -v q

# Stop the hosts of an earlier start.
for pidfile in "$RUN/fastcgi.pid" "$RUN/nginx.pid"; do
    [ -f "$pidfile" ] && kill "$(cat "$pidfile")" 2>/dev/null || true
    rm -f "$pidfile"
done
sleep 1

setsid fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:"$FASTCGI_PORT" </dev/null >"$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
cat > "$RUN/nginx.conf" <<CONF
daemon on;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
    access_log off;
    client_body_temp_path $RUN/body;
    fastcgi_temp_path $RUN/fastcgi;
    proxy_temp_path $RUN/proxy;
    uwsgi_temp_path $RUN/uwsgi;
    scgi_temp_path $RUN/scgi;
    server {
        listen 127.0.0.1:$PORT;
        root $PWD/src;
        location / {
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
nginx -c "$RUN/nginx.conf"

# The first request compiles the page.
for i in $(seq 120); do
    curl -sf -o /dev/null "http://127.0.0.1:$PORT/NoticeDisplay.aspx" && break
    sleep 1
done
echo "http://127.0.0.1:$PORT/NoticeDisplay.aspx?UserId=U1001&GroupId=G1"
