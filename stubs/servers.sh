#!/usr/bin/env bash
# Installs and starts the servers LanvoTo talks to, on this machine (idempotent):
# Debian's MariaDB on 127.0.0.1:3308 with database TeldalorWeb (LanvoTo/db/schema.sql and
# the sample rows stubs/db/sample.sql, loaded anew), Debian's nginx on 127.0.0.1:80 serving
# stubs/www, and /etc/hosts mapping the app's host names to 127.0.0.1.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
root=$(dirname "$here")

need=()
command -v mariadbd >/dev/null || need+=(mariadb-server mariadb-client)
command -v nginx >/dev/null || need+=(nginx)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi

for host in db-server.example images.example imageserver.example www.msftncsi.com; do
  grep -qE "^127\.0\.0\.1[[:space:]]+$host\$" /etc/hosts || echo "127.0.0.1 $host" >> /etc/hosts
done

# MariaDB on 3308
cat > /etc/mysql/mariadb.conf.d/60-lanvoto.cnf <<CNF
[mariadbd]
port = 3308
bind-address = 127.0.0.1
CNF
if ! mariadb-admin -uroot status >/dev/null 2>&1 || ! mariadb -uroot -Nse 'SELECT @@port' | grep -qx 3308; then
  service mariadb restart >/dev/null
fi
for i in $(seq 1 30); do mariadb-admin -uroot status >/dev/null 2>&1 && break; sleep 1; done
mariadb -uroot <<SQL
DROP DATABASE IF EXISTS TeldalorWeb;
CREATE DATABASE TeldalorWeb CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS '<db_user>'@'localhost' IDENTIFIED BY '<db_password>';
CREATE USER IF NOT EXISTS '<db_user>'@'%' IDENTIFIED BY '<db_password>';
GRANT ALL ON TeldalorWeb.* TO '<db_user>'@'localhost', '<db_user>'@'%';
SQL
mariadb -uroot TeldalorWeb < "$root/LanvoTo/db/schema.sql"
mariadb -uroot TeldalorWeb < "$here/db/sample.sql"

# nginx on 80
rm -rf /var/www/lanvoto && cp -r "$here/www" /var/www/lanvoto
rm -f /etc/nginx/sites-enabled/default
cat > /etc/nginx/conf.d/lanvoto.conf <<CONF
server {
    listen 127.0.0.1:80 default_server;
    root /var/www/lanvoto;
}
CONF
if pgrep -x nginx >/dev/null; then nginx -s reload; else nginx; fi
