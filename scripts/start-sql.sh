#!/bin/bash
# Starts the SQL Server stand-in on 127.0.0.1:1433 with its databases in $DATA/sql, unless one already listens. On the
# first start it loads the ConfigMgr site and MDT databases and the report catalog, and creates the empty portal database GarneRel.
set -eu
cd "$(dirname "$0")/.."
DATA="${DATA:-$PWD/.data}"
mkdir -p "$DATA"
# The ConfigMgr site database names CM01.corp.local as its site server, where the SMS Provider (this stand-in) answers.
[ -w /etc/hosts ] && { grep -q '[[:space:]]CM01\.corp\.local\b' /etc/hosts || echo '127.0.0.1 CM01.corp.local CM01' >> /etc/hosts; }
ss -ltn | grep -q '127.0.0.1:1433 ' && exit 0
scripts=()
if [ ! -f "$DATA/sql/CM_PS1.sqlite" ]; then
	scripts=(--script master stubs/ConfigMgr/Database/SiteDatabase.sql --script master stubs/ConfigMgr/Database/MdtDatabase.sql --script master stubs/ReportViewer/Database/ReportServer.sql --script GarneRel /dev/null)
fi
rm -f "$DATA/sql.log"
setsid nohup dotnet stubs/SqlServer/bin/Debug/SqlServer.dll --port 1433 --data "$DATA/sql" "${scripts[@]}" > "$DATA/sql.log" 2>&1 < /dev/null &
echo $! > "$DATA/sql.pid"
for i in $(seq 120); do grep -qs listening "$DATA/sql.log" && exit 0; sleep 1; done
cat "$DATA/sql.log" >&2; exit 1
