#!/bin/bash
# Starts the AMR->MP3 voice converter stand-in (stubs/voiceconverter.py) on 127.0.0.1:8090 in the background,
# unless something already answers there. Log: <repo>/.run/voiceconverter/voiceconverter.log
DIR="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
RUN="$DIR/../.run/voiceconverter"
mkdir -p "$RUN"
PORT=8090
up() { python3 -c "import socket,sys; s=socket.socket(); s.settimeout(1); sys.exit(s.connect_ex(('127.0.0.1',$PORT)))"; }
up && exit 0
setsid python3 "$DIR/voiceconverter.py" "$PORT" </dev/null >>"$RUN/voiceconverter.log" 2>&1 &
echo $! >"$RUN/voiceconverter.pid"
for i in $(seq 20); do up && exit 0; sleep 0.2; done
echo "voiceconverter stand-in did not start, see $RUN/voiceconverter.log" >&2
exit 1
