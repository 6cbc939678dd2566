#!/usr/bin/env bash
# Builds the site and starts it: the SQL Server stand-in, Xvfb, fastcgi-mono-server4 and nginx on
# http://127.0.0.1:8080/. Ctrl-C stops them all.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p run
export MONO_IOMAP=all DISPLAY=:99
dotnet build src/Site.csproj -v q -nologo
dotnet build stubs/sqlserver -o run/sqlserver -v q -nologo
grep -q "db.example ipdb.example" /etc/hosts || echo "127.0.0.1 db.example ipdb.example" >> /etc/hosts
pids=()
trap 'kill "${pids[@]}" 2>/dev/null; wait' EXIT
trap 'exit 0' INT TERM
dotnet run/sqlserver/SqlServerStandIn.dll db/schema.sql > run/sqlserver.log 2>&1 & pids+=($!)
Xvfb :99 -screen 0 1024x768x24 -nolisten tcp > run/xvfb.log 2>&1 & pids+=($!)
fastcgi-mono-server4 /applications=/:"$PWD/web/" /socket=tcp:127.0.0.1:9000 > run/fastcgi.log 2>&1 & pids+=($!)
nginx -p "$PWD" -c host/nginx.conf & pids+=($!)
for i in $(seq 100); do (echo > /dev/tcp/127.0.0.1/8080) 2>/dev/null && break; sleep 0.2; done
echo "The site is at http://127.0.0.1:8080/ (Ctrl-C stops it)"
wait
