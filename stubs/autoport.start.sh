#!/bin/bash
# Starts the text-to-speech stand-in (stubs/autoport.py, espeak-ng) on 127.0.0.1:100,
# the port AutoDailTask.ashx calls; does nothing when that port already answers.
DIR="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
RUN="$DIR/../.run"
PORT="${AUTOPORT_PORT:-100}"
mkdir -p "$RUN"
if curl -s -o /dev/null -m 2 -X POST -d words= "http://127.0.0.1:$PORT/handle/autoport.ashx"; then
  exit 0
fi
setsid python3 "$DIR/autoport.py" "$PORT" </dev/null >>"$RUN/autoport.log" 2>&1 &
echo $! >"$RUN/autoport.pid"
for i in $(seq 50); do
  curl -s -o /dev/null -m 2 -X POST -d words= "http://127.0.0.1:$PORT/handle/autoport.ashx" && exit 0
  sleep 0.1
done
echo "autoport stand-in did not start, see $RUN/autoport.log" >&2
exit 1
