#!/usr/bin/env bash
# Builds the service and serves it on http://localhost:8080/: nginx in front of
# fastcgi-mono-server4 for the app folder 002_WcfRestService5. Ctrl-C ends both.
set -e
here=$(cd "$(dirname "$0")" && pwd)
dotnet build "$here/002_WcfRestService5" -nologo -v q
run=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$run"' EXIT
fastcgi-mono-server4 /applications=/:"$here/002_WcfRestService5" /socket=tcp:127.0.0.1:9000 &
nginx -p "$run" -c "$here/nginx.conf" -g 'daemon off;' &
wait -n
