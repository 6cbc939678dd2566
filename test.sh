#!/usr/bin/env bash
# Builds everything, starts the site with its SQL Server stand-in and Xvfb (start.sh), runs the tests, and stops the site.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p run
export MONO_IOMAP=all DISPLAY=:99
bash start.sh > run/start.log 2>&1 &
site=$!
trap 'kill $site 2>/dev/null; wait $site 2>/dev/null || true' EXIT
for i in $(seq 300); do grep -q "The site is at" run/start.log && break; kill -0 $site 2>/dev/null || { cat run/start.log; exit 1; }; sleep 0.5; done
dotnet test tests/Tests.csproj "$@"
