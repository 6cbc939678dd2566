#!/usr/bin/env bash
# Builds the site, the SQL Server stand-in and the tests, starts the stand-in and runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build stubs/sqlserver -o run/sqlserver -v q -nologo
dotnet run/sqlserver/SqlServerStandIn.dll db/schema.sql 1433 > run/sqlserver.log 2>&1 &
standin=$!
trap 'kill $standin 2>/dev/null' EXIT
for i in $(seq 50); do (echo > /dev/tcp/127.0.0.1/1433) 2>/dev/null && break; sleep 0.2; done
dotnet test tests/Tests.csproj
