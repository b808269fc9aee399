#!/bin/bash
# Starts the stand-ins (stubs/<name>.py <port>) in the background on 127.0.0.1, each unless
# something already answers on its port. Logs: <repo>/.run/<name>.log
DIR="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
RUN="$DIR/../.run"
mkdir -p "$RUN"
up() { python3 -c "import socket,sys; s=socket.socket(); s.settimeout(1); sys.exit(s.connect_ex(('127.0.0.1',$1)))"; }
status=0
for pair in "voiceconverter 8090" "archive 8091" "mapimage 8092" "cellocation 8093" "autoport 100"; do
  set -- $pair
  up "$2" && continue
  setsid python3 "$DIR/$1.py" "$2" </dev/null >>"$RUN/$1.log" 2>&1 &
  for i in $(seq 25); do up "$2" && break; sleep 0.2; done
  up "$2" || { echo "$1 stand-in did not start, see $RUN/$1.log" >&2; status=1; }
done
exit $status
