#!/bin/sh
# Starts the Web API: nginx on 127.0.0.1:<port> (default 8015) in front of fastcgi-mono-server4 on
# 127.0.0.1:<fastcgi port> (default 9015), serving this folder (Global.asax, Web.config, bin/).
# Build first: dotnet build QuariRo.WebApi/QuariRo.WebApi.csproj. Stop with Ctrl-C.
set -e
PORT=${1:-8015}
FCGI=${2:-9015}
DIR=$(cd "$(dirname "$0")" && pwd)
TMP=$(mktemp -d /tmp/quariro-webapi.XXXXXX)
chmod 777 "$TMP"

cat > "$TMP/nginx.conf" <<CONF
worker_processes 1;
daemon off;
pid $TMP/nginx.pid;
error_log $TMP/error.log;
events { worker_connections 64; }
http {
    access_log $TMP/access.log;
    client_body_temp_path $TMP/body;
    fastcgi_temp_path $TMP/fastcgi;
    proxy_temp_path $TMP/proxy;
    uwsgi_temp_path $TMP/uwsgi;
    scgi_temp_path $TMP/scgi;
    # A request without a body gets CONTENT_LENGTH 0 (not empty): otherwise Web API takes the GET
    # actions that read an optional [FromBody] filter as having a body of unknown type (415).
    map \$content_length \$content_length_or_0 { "" 0; default \$content_length; }
    server {
        listen 127.0.0.1:$PORT;
        root $DIR;
        location / {
            fastcgi_pass 127.0.0.1:$FCGI;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param CONTENT_LENGTH \$content_length_or_0;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF

fastcgi-mono-server4 /applications=/:"$DIR" /socket=tcp:127.0.0.1:$FCGI &
FCGI_PID=$!
trap 'kill $FCGI_PID 2>/dev/null' EXIT INT TERM
echo "Web API on http://127.0.0.1:$PORT/ (nginx config and logs in $TMP)"
nginx -c "$TMP/nginx.conf"
