#!/bin/bash
# Starts the Active Directory the portal talks to: Debian's Samba AD DC, domain garne.test (NetBIOS GARNE, DC dc1),
# listening on loopback only. Provisions and seeds it into .data/ad on first run and reuses that folder afterwards.
# Needs root. Processes that use the directory should run with USERDNSDOMAIN=garne.test, the variable a Windows
# domain logon sets, which the account management stand-in reads to find the domain.
set -eu
cd "$(dirname "$0")/.."
D="$PWD/.data/ad"
PASS='Passw0rd!1'

command -v samba-tool >/dev/null || apt-get install -y samba-ad-dc samba

# The names the code passes as a server (DNS domain, NetBIOS domain, DC host) resolve to loopback.
grep -q '[[:space:]]garne\.test\b' /etc/hosts || echo '127.0.0.1 garne.test GARNE dc1.garne.test DC1' >> /etc/hosts

if [ ! -f "$D/.seeded" ]; then
	rm -rf "$D"
	mkdir -p "$D/run"
	samba-tool domain provision --realm=GARNE.TEST --domain=GARNE --host-name=dc1 --server-role=dc --dns-backend=NONE \
		--adminpass='Passw0rd!' --targetdir="$D" --option="interfaces=lo" --option="bind interfaces only=yes" \
		>"$D/provision.log" 2>&1 || { cat "$D/provision.log" >&2; exit 1; }
	# Simple (clear-text) binds over plain LDAP, and the process files inside the folder.
	sed -i "s|^\[global\]\$|[global]\n\tldap server require strong auth = no\n\tpid directory = $D/run|" "$D/etc/smb.conf"
	H="-H $D/private/sam.ldb -s $D/etc/smb.conf"
	# Anonymous binds may read the domain, as the portal's lookups without credentials need.
	samba-tool forest directory_service dsheuristics 0000002 $H >/dev/null
	samba-tool dsacl set --action=allow --objectdn=DC=garne,DC=test --sddl='(A;CI;RPLCLORC;;;AN)' $H >/dev/null
	# Three wrong passwords lock an account for five minutes, so the portal's unlock has something to do.
	samba-tool domain passwordsettings set --account-lockout-threshold=3 --account-lockout-duration=5 \
		--reset-account-lockout-after=5 $H >/dev/null
	user() { samba-tool user create "$@" "$PASS" $H >/dev/null; }
	user alice --given-name=Alice --surname=Smith --mail-address=alice@garne.test --telephone-number=555-1234 \
		--department=IT --job-title='IT Manager' --company=Garne
	user bob --given-name=Bob --surname=Jones --mail-address=bob@garne.test --telephone-number=555-2345 \
		--department=Sales --job-title='Sales Rep' --company=Garne
	user carol --given-name=Carol --surname=White --mail-address=carol@garne.test --telephone-number=555-3456 \
		--department=Finance --job-title=Accountant --company=Garne
	user dave --given-name=Dave --surname=Brown --mail-address=dave@garne.test --telephone-number=555-4567 \
		--department=IT --job-title=Technician --company=Garne
	# samba-tool edits through an editor program; this one adds the manager line after the dn.
	printf '#!/bin/sh\nsed -i "1a manager: CN=Alice Smith,CN=Users,DC=garne,DC=test" "$1"\n' > "$D/manager.sh"
	chmod +x "$D/manager.sh"
	for u in bob carol dave; do samba-tool user edit $u --editor="$D/manager.sh" $H >/dev/null; done
	# PortalAdmins is the portal's Security/SystemAdministratorGroup (Configuration.xml), PortalOperators its
	# ServerOperatorGroup, PortalSoftwareCreators its ManualSoftwareCreatorGroup; PortalAdmins is nested in PortalUsers.
	for g in PortalUsers PortalAdmins PortalOperators PortalSoftwareCreators; do samba-tool group add $g $H >/dev/null; done
	samba-tool group addmembers PortalUsers PortalAdmins,bob,carol,dave $H >/dev/null
	samba-tool group addmembers PortalAdmins alice $H >/dev/null
	samba-tool group addmembers PortalOperators dave $H >/dev/null
	samba-tool group addmembers PortalSoftwareCreators alice,dave $H >/dev/null
	# The ConfigMgr site's clients.
	for c in WS01 WS02 WS03 WS04 WS05; do samba-tool computer create $c --description="Workstation $c" $H >/dev/null; done
	touch "$D/.seeded"
fi

up() { (exec 3<>/dev/tcp/127.0.0.1/389) 2>/dev/null; }
if ! up; then
	mkdir -p "$D/run"
	samba -D -s "$D/etc/smb.conf"
	for i in $(seq 60); do up && break; sleep 1; done
	up || { echo "LDAP did not answer on 127.0.0.1:389" >&2; exit 1; }
fi
echo "Active Directory garne.test answers on 127.0.0.1:389 (stop: kill \$(cat .data/ad/run/samba.pid))"
