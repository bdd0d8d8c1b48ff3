#!/bin/bash
# Starts the portal with its stand-ins: the SQL Server stand-in (portal, ConfigMgr site and MDT databases), the
# Samba domain controller, and the web app under fastcgi-mono-server4 behind nginx on http://127.0.0.1:8080/.
# Build first (bash .ci/run, or dotnet build GarneRel.sln). Needs root (Samba, /etc/hosts).
# "start-portal.sh stop" stops what it started. WEB (web root), DATA (state folder), PORT and FCGI_PORT may be set.
set -eu
cd "$(dirname "$0")/.."
ROOT="$PWD"
PORT="${PORT:-8080}"
FCGI_PORT="${FCGI_PORT:-9000}"
WEB="$(cd "${WEB:-GarneRel.UI}" && pwd)"
DATA="${DATA:-$ROOT/.data}"
export MONO_IOMAP=all USERDNSDOMAIN=garne.test
mkdir -p "$DATA"

# Processes started with setsid lead their own group, which the stop takes down whole.
stop() { [ -f "$1" ] && { kill -- -"$(cat "$1")" 2>/dev/null || kill "$(cat "$1")" 2>/dev/null; }; rm -f "$1"; }
if [ "${1:-}" = stop ]; then
	stop "$DATA/nginx.pid"; stop "$DATA/fastcgi.pid"; stop "$DATA/sql.pid"; stop .data/ad/run/samba.pid
	exit 0
fi

bash scripts/start-ad.sh

DATA="$DATA" bash scripts/start-sql.sh

# The web app: fastcgi-mono-server4 on 127.0.0.1:$FCGI_PORT, nginx in front of it. IIS restarts an application
# when its web.config changes (the setup wizard writes it); Mono's host does not, so this loop restarts it.
# Mono runs the assemblies from shadow copies, so it finds the native stand-in in bin (libNetapi32.so)
# on LD_LIBRARY_PATH.
# An unhandled exception on any thread ends the server, as it ends an IIS worker process; the loop then starts it again.
stop "$DATA/fastcgi.pid"
setsid nohup bash -c '
	trap "kill \$p 2>/dev/null; exit" TERM
	while :; do
		LD_LIBRARY_PATH="$0/bin" fastcgi-mono-server4 "/applications=/:$0" /socket=tcp:127.0.0.1:$1 >> "$2/fastcgi.log" 2>&1 < /dev/null & p=$!
		m=$(stat -c %Y "$0/web.config")
		while kill -0 $p 2>/dev/null && [ "$(stat -c %Y "$0/web.config")" = "$m" ]; do sleep 1; done
		sleep 2; kill $p 2>/dev/null; wait $p
	done' "$WEB" "$FCGI_PORT" "$DATA" > /dev/null 2>&1 < /dev/null &
echo $! > "$DATA/fastcgi.pid"
cat > "$DATA/nginx.conf" <<CONF
worker_processes 1;
pid $DATA/nginx.pid;
error_log $DATA/nginx-error.log;
events { worker_connections 64; }
http {
	access_log off;
	client_max_body_size 100m;
	server {
		listen 127.0.0.1:$PORT;
		root $WEB;
		index Default.aspx;
		location / {
			fastcgi_pass 127.0.0.1:$FCGI_PORT;
			include /etc/nginx/fastcgi_params;
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_param PATH_INFO "";
			fastcgi_index Default.aspx;
		}
	}
}
CONF
stop "$DATA/nginx.pid" && sleep 1
nginx -c "$DATA/nginx.conf"
for i in $(seq 60); do ss -ltn | grep -q "127.0.0.1:$FCGI_PORT " && break; sleep 1; done
echo "Portal: http://127.0.0.1:$PORT/ (stop: bash scripts/start-portal.sh stop)"
