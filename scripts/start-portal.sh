#!/bin/bash
# Starts the portal with its stand-ins: the SQL Server stand-in (portal, ConfigMgr site and MDT databases), the
# Samba domain controller, and the web app under fastcgi-mono-server4 behind nginx on http://127.0.0.1:8080/.
# Build first (bash .ci/run, or dotnet build GarneRel.sln). Needs root (Samba, /etc/hosts).
set -eu
cd "$(dirname "$0")/.."
ROOT="$PWD"
PORT="${PORT:-8080}"
export MONO_IOMAP=all USERDNSDOMAIN=garne.test
mkdir -p .data

bash scripts/start-ad.sh

# SQL Server stand-in on 127.0.0.1:1433. On the first start it loads the ConfigMgr site and MDT databases and
# creates the empty portal database that the product's setup wizard fills.
if ! ss -ltn | grep -q '127.0.0.1:1433 '; then
	scripts=()
	if [ ! -f .data/sql/cm_ps1.sqlite ]; then
		scripts=(--script master stubs/ConfigMgr/Database/SiteDatabase.sql --script master stubs/ConfigMgr/Database/MdtDatabase.sql --script GarneRel /dev/null)
	fi
	nohup dotnet stubs/SqlServer/bin/Debug/SqlServer.dll --port 1433 --data .data/sql "${scripts[@]}" > .data/sql.log 2>&1 &
	for i in $(seq 120); do grep -q listening .data/sql.log && break; sleep 1; done
fi

# The web app: fastcgi-mono-server4 on 127.0.0.1:9000, nginx in front of it.
pkill -f "fastcgi-mono-server4.exe /applications=/:$ROOT/006_GarneRelUI/src" || true
nohup fastcgi-mono-server4 "/applications=/:$ROOT/006_GarneRelUI/src" /socket=tcp:127.0.0.1:9000 > .data/fastcgi.log 2>&1 &
cat > .data/nginx.conf <<CONF
worker_processes 1;
pid $ROOT/.data/nginx.pid;
error_log $ROOT/.data/nginx-error.log;
events { worker_connections 64; }
http {
	access_log off;
	client_max_body_size 100m;
	server {
		listen 127.0.0.1:$PORT;
		root $ROOT/006_GarneRelUI/src;
		index Default.aspx;
		location / {
			fastcgi_pass 127.0.0.1:9000;
			include /etc/nginx/fastcgi_params;
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_param PATH_INFO "";
			fastcgi_index Default.aspx;
		}
	}
}
CONF
[ -f .data/nginx.pid ] && kill "$(cat .data/nginx.pid)" 2>/dev/null && sleep 1 || true
nginx -c "$ROOT/.data/nginx.conf"
echo "Portal: http://127.0.0.1:$PORT/"
