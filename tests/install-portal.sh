#!/bin/bash
# Test helper: copies the web root to WEB in the state the setup wizard leaves once an install is done (web.config
# Version set, dbTables.sql and then the other scripts of _Setup/Database run into the portal database DB), so tests
# and tries begin behind the wizard's licence step. No licence key is set: the install is dated a week back, past the fresh-install trial
# window, so every page shows the product's own "License key is missing" notice.
# Usage: install-portal.sh WEB SQLDATA [DB]   (SQLDATA: the SQL Server stand-in's data folder; run while it is stopped)
set -eu
cd "$(dirname "$0")/.."
WEB="$1" SQLDATA="$2" DB="${3:-GarneRelInstalled}"
rm -rf "$WEB" && cp -r GarneRel.UI "$WEB"
sed -i 's|key="Version" value="[^"]*"|key="Version" value="1.0.0.0"|' "$WEB/web.config"
sed -i "0,/<DataBase>[^<]*</s||<DataBase>$DB<|" "$WEB/Configuration.xml"
scripts=(--script "$DB" GarneRel.UI/_Setup/Database/dbTables.sql)
for f in $(ls GarneRel.UI/_Setup/Database/*.sql | sort); do
	[ "$(basename "$f")" = dbTables.sql ] || scripts+=(--script "$DB" "$f")
done
dotnet stubs/SqlServer/bin/Debug/SqlServer.dll --data "$SQLDATA" "${scripts[@]}" \
	--script "$DB" <(echo "UPDATE DatabaseHistory SET [TimeStamp] = DATEADD(day, -7, [TimeStamp])") --exit
