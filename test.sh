#!/bin/bash
# Builds the site and runs the tests on a freshly loaded database (starts MariaDB and Redis itself).
set -eo pipefail
cd "$(dirname "$0")"
FRESH_DB=1
. ./services.sh
export DOTNET_NOLOGO=1 DOTNET_CLI_TELEMETRY_OPTOUT=1 MONO_IOMAP=all
dotnet build 001_BRAVONOR/src/BRAVONOR/BRAVONOR.csproj -nologo -v q
for s in stubs/*.start.sh; do [ -e "$s" ] && bash "$s"; done   # the stand-ins the tests call
# nginx serves the web root's files on 8081, where the voice test fetches its [VOC] link
if ! port_up 8081; then
  mkdir -p "$RUN/nginx"
  nginx -p "$ROOT/" -c nginx.conf -e .run/nginx-error.log -g 'daemon off;' </dev/null & trap "kill $! 2>/dev/null" EXIT
  for i in $(seq 20); do port_up 8081 && break; sleep 0.5; done
fi
status=0
dotnet test tests/BRAVONOR.Tests -nologo 2>&1 | tee "$RUN/test.log" || status=$?
# the result once more as a plain closing line
sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\), Skipped: *\([0-9]*\).*/\2 passed, \1 failed, \3 skipped/p' "$RUN/test.log" | tail -1
exit $status
