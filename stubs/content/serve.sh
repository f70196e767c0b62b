#!/bin/bash
# Content server stand-in: builds the sample zips and version file, then serves them on this
# machine (127.0.0.1) at the port given (8080 by default, the one appconfig.json names).
set -e
port="${1:-8080}"
out="$(mktemp -d)/content"
python3 "$(dirname "$0")/build.py" "$out" "http://127.0.0.1:$port"
echo "serving $out on http://127.0.0.1:$port"
exec python3 -m http.server "$port" --bind 127.0.0.1 --directory "$out"
