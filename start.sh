#!/usr/bin/env bash
# Starts the site: MariaDB (the stand-in for SQL Server) on 127.0.0.1:3306 with its data in db/, loaded with
# stubs/vwap.sql into database vwap for user vwap (password vwap); fastcgi-mono-server4 on 127.0.0.1:9000;
# nginx on 127.0.0.1:8080 in front of it. Stays in the foreground until stopped, then ends what it started.
set -e
site=$(cd "$(dirname "$0")" && pwd)
db=$site/db
pids=()
trap 'kill "${pids[@]}" 2>/dev/null; wait' EXIT
trap 'exit 0' INT TERM

mkdir -p "$db"
[ -d "$db/data" ] || mariadb-install-db --no-defaults --user=root --datadir="$db/data" > "$db/install.log"
mariadbd --no-defaults --user=root --datadir="$db/data" --bind-address=127.0.0.1 --port=3306 --skip-name-resolve \
    --socket="$db/mysqld.sock" --pid-file="$db/mysqld.pid" --log-error="$db/mariadb.log" &
pids+=($!)
until mariadb-admin --no-defaults --socket="$db/mysqld.sock" ping > /dev/null 2>&1; do sleep 0.5; done
mariadb --no-defaults --socket="$db/mysqld.sock" <<'SQL'
CREATE DATABASE IF NOT EXISTS vwap;
CREATE USER IF NOT EXISTS 'vwap'@'%' IDENTIFIED BY 'vwap';
GRANT ALL ON vwap.* TO 'vwap'@'%';
SQL
mariadb --no-defaults --socket="$db/mysqld.sock" vwap < "$site/stubs/vwap.sql"

fastcgi-mono-server4 /applications=/:"$site"/ /socket=tcp:127.0.0.1:9000 > "$db/fastcgi.log" 2>&1 &
pids+=($!)
cat > "$db/nginx.conf" <<CONF
daemon off;
pid $db/nginx.pid;
error_log $db/nginx-error.log;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:8080;
        root $site;
        location / {
            include /etc/nginx/fastcgi.conf;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
nginx -c "$db/nginx.conf" -e "$db/nginx-error.log" &
pids+=($!)
echo "serving http://127.0.0.1:8080/FrontEnd/FetchVWAPData.aspx"
wait
