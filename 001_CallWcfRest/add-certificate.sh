#!/usr/bin/env bash
# Machine setup for the client: puts a self-signed ZalleTix certificate into Mono's machine
# Trust store (the LocalMachine Root store the client reads) when none is there.
set -e
certmgr -list -c -m Trust | grep ZalleTix >/dev/null && exit 0
tmp=$(mktemp -d)
openssl req -x509 -newkey rsa:2048 -nodes -subj /CN=ZalleTix -days 3650 -keyout "$tmp/key.pem" -outform DER -out "$tmp/ZalleTix.cer" 2>/dev/null
certmgr -add -c -m Trust "$tmp/ZalleTix.cer"
rm -rf "$tmp"
