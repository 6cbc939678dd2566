#!/usr/bin/env bash
# Builds the site and the tests and runs them.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet test tests/Tests.csproj
