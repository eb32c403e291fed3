#!/bin/sh
# Stand-in for the certificate the cloud gateway (WebGate) presents: a self-signed certificate for
# 127.0.0.1, put into the machine's trust store, from which cert-sync copies it into Mono's store.
# So the project's WebGateClient talks to stubs/WebGate over https with the normal checks.
# Runs once; later runs do nothing while the certificate exists. Needs root (the trust store).
# Usage: sh stubs/WebGate/make-cert.sh [dir]   (dir for webgate.pfx/.crt, default /var/lib/quariro-webgate)
set -e
DIR=${1:-/var/lib/quariro-webgate}
CA=/usr/local/share/ca-certificates/quariro-webgate.crt
[ -f "$DIR/webgate.pfx" ] && [ -f "$CA" ] && cmp -s "$DIR/webgate.crt" "$CA" && exit 0
mkdir -p "$DIR"
openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=127.0.0.1" \
  -addext "subjectAltName=IP:127.0.0.1,DNS:127.0.0.1,DNS:localhost" \
  -keyout "$DIR/webgate.key" -out "$DIR/webgate.crt" 2>/dev/null
# Mono reads PKCS#12 with the SHA1/3DES forms only (openssl 3 defaults to AES).
openssl pkcs12 -export -in "$DIR/webgate.crt" -inkey "$DIR/webgate.key" -out "$DIR/webgate.pfx" \
  -passout pass:webgate -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
cp "$DIR/webgate.crt" "$CA"
update-ca-certificates >/dev/null
cert-sync --quiet /etc/ssl/certs/ca-certificates.crt
echo "WebGate certificate: $DIR/webgate.pfx (trusted by the system and Mono)"
