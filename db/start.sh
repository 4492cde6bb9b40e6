#!/usr/bin/env bash
# Starts MariaDB and PostgreSQL on 127.0.0.1 and loads the project's schemas (user and password sydevo).
set -eu
cd "$(dirname "$0")"
service mariadb start >/dev/null 2>&1 || service mysql start >/dev/null
service postgresql start >/dev/null
mysql -uroot <<SQL
CREATE DATABASE IF NOT EXISTS sydevo;
CREATE USER IF NOT EXISTS 'sydevo'@'%' IDENTIFIED BY 'sydevo';
CREATE USER IF NOT EXISTS 'sydevo'@'localhost' IDENTIFIED BY 'sydevo';
GRANT ALL ON *.* TO 'sydevo'@'%';
GRANT ALL ON *.* TO 'sydevo'@'localhost';
SQL
for f in mariadb/*.sql; do [ -e "$f" ] && mysql -uroot sydevo < "$f"; done
su postgres -c "psql -q -tc \"SELECT 1 FROM pg_roles WHERE rolname='sydevo'\" | grep -q 1 || psql -q -c \"CREATE ROLE sydevo LOGIN SUPERUSER PASSWORD 'sydevo'\""
su postgres -c "psql -q -tc \"SELECT 1 FROM pg_database WHERE datname='sydevo'\" | grep -q 1 || createdb -O sydevo sydevo"
for f in postgresql/*.sql; do [ -e "$f" ] && PGPASSWORD=sydevo psql -q -h 127.0.0.1 -U sydevo sydevo -f "$f" >/dev/null; done
exit 0
