#!/usr/bin/env bash
# Starts the stand-ins that take the place of the database servers (see README): MariaDB with the
# stand-in database "extrator" (user extrator, password extrator2026) loaded anew from banco.sql,
# and the stand-in SQL Server on 127.0.0.1:1433. Safe to run again.
set -e
aqui=$(cd "$(dirname "$0")" && pwd)

if ! mariadb-admin ping >/dev/null 2>&1; then
    service mariadb start >/dev/null 2>&1 || (mysqld_safe >/dev/null 2>&1 &)
    for i in $(seq 60); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
fi

mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS extrator CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'extrator'@'localhost' IDENTIFIED BY 'extrator2026';
CREATE USER IF NOT EXISTS 'extrator'@'127.0.0.1' IDENTIFIED BY 'extrator2026';
GRANT ALL ON extrator.* TO 'extrator'@'localhost';
GRANT ALL ON extrator.* TO 'extrator'@'127.0.0.1';
SQL
mariadb extrator < "$aqui/banco.sql"

if ! (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null; then
    dotnet build "$aqui/ServidorSqlServer" -v q -nologo >/dev/null
    setsid nohup mono "$aqui/ServidorSqlServer/bin/Debug/net48/ServidorSqlServer.exe" >/tmp/servidor-sqlserver.log 2>&1 < /dev/null &
    for i in $(seq 60); do (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null && break; sleep 1; done
fi
