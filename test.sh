#!/usr/bin/env bash
# Builds the site, the stand-ins and the tests, then runs the tests (they start the site with
# ./start.sh --fresh, so the site's database is reset).
set -euo pipefail
cd "$(dirname "$0")"
dotnet test tests/ZalmeTra.App.Tests -nologo "$@"
