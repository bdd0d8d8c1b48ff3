#!/bin/bash
# Starts the HostingService (with the Caching and Deployment Services) under Mono's service host, with the SQL Server
# stand-in it reads. The service reads the portal's Configuration.xml and needs the portal schema that the setup
# wizard writes; where the wizard has not run, the product's own scripts are loaded into GarneRel first.
# Build first (bash .ci/run, or dotnet build GarneRel.sln). "start-hostingsvc.sh stop" stops the service.
set -eu
cd "$(dirname "$0")/.."
DATA="${DATA:-$PWD/.data}"
LOCK="$DATA/hostingsvc.lock"
if [ "${1:-}" = stop ]; then
	[ -f "$LOCK" ] && kill "$(cat "$LOCK")" 2>/dev/null
	exit 0
fi
command -v mono-service >/dev/null || apt-get install -y mono-4.0-service
DATA="$DATA" bash scripts/start-sql.sh
if ! dotnet stubs/SqlServer/bin/Debug/SqlServer.dll --data "$DATA/sql" --script GarneRel <(echo "SELECT TOP 1 ID FROM DatabaseHistory") --exit 2>/dev/null; then
	dotnet stubs/SqlServer/bin/Debug/SqlServer.dll --data "$DATA/sql" --script GarneRel GarneRel.UI/_Setup/Database/dbTables.sql \
		--script GarneRel GarneRel.UI/_Setup/Database/dbSeed.sql --exit
fi
cd GarneRel.HostingSvc/bin/Debug
mono-service -d:. -l:"$LOCK" GarneRel.HostingSvc.exe
echo "HostingService started: Caching Service on 127.0.0.1:8733, Deployment Service on 127.0.0.1:8734 (log: GarneRel.HostingSvc/bin/Debug/logs)"
