#!/bin/bash
# Starts the site: MariaDB, Redis, the stand-ins (stubs/*.start.sh), fastcgi-mono-server4 and
# nginx on http://127.0.0.1:8080/ (and :8081, voice links); stays in the foreground, Ctrl-C stops what it started.
set -e
cd "$(dirname "$0")"
. ./services.sh
export DOTNET_NOLOGO=1 DOTNET_CLI_TELEMETRY_OPTOUT=1 MONO_IOMAP=all
dotnet build 001_BRAVONOR/src/BRAVONOR/BRAVONOR.csproj -nologo -v q
rm -f "$WEBROOT"/bin/BRAVONOR.Tests.* "$WEBROOT"/bin/xunit.core.dll "$WEBROOT"/bin/xunit.abstractions.dll

for port in 8080 8081 9000; do
  if port_up $port; then echo "port $port is already in use" >&2; exit 1; fi
done

groups=()   # every child runs in its own session: stopping kills its whole process group
stop() { trap - EXIT INT TERM; for g in "${groups[@]}"; do kill -- -"$g" 2>/dev/null || true; done
        pkill -f "$ROOT/stubs/" || true; services_stop; }   # the stand-ins run in sessions of their own
trap stop EXIT
trap 'exit 130' INT TERM

for s in stubs/*.start.sh; do
  [ -e "$s" ] || continue
  setsid bash "$s" </dev/null & groups+=($!)
done

mkdir -p "$RUN/nginx"
setsid fastcgi-mono-server4 /applications=/:"$WEBROOT" /socket=tcp:127.0.0.1:9000 \
  /logfile="$RUN/fastcgi.log" /loglevels=Standard </dev/null >"$RUN/fastcgi.out" 2>&1 & fcgi=$!; groups+=($fcgi)
setsid nginx -p "$ROOT/" -c nginx.conf -e .run/nginx-error.log -g 'daemon off;' </dev/null & web=$!; groups+=($web)

for i in $(seq 30); do port_up 9000 && break; sleep 1; done
echo "BRAVONOR is served at http://127.0.0.1:8080/ (logs in .run/; Ctrl-C stops)"
wait -n $fcgi $web   # ends when either server stops
