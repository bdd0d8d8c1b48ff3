/*
 * Stand-in for the two Netapi32.dll (Win32) calls the portal makes to find a domain controller (the AD browser
 * ADBrowser.aspx.cs and Core/AD.cs): NetGetDCName and NetApiBufferFree. Linux has no Netapi32, so Mono loads this
 * library instead (built as libNetapi32.so beside the portal's assemblies).
 * NetGetDCName answers "\\NAME" in a UTF-16 buffer it allocates: NAME is the computer name of the controller of the
 * domain asked for, or for a null or empty domain of the machine's logon domain from USERDNSDOMAIN. The domain's name
 * leads to its controller, whose root DSE tells its host name (dnsHostName) to an anonymous LDAP search; NAME is that
 * name's first label in capitals. The server asked is not consulted. Where the name does not resolve or no controller
 * answers, it returns NERR_DCNotFound, which the callers check. NetApiBufferFree frees the buffer.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <netdb.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <unistd.h>

#define NERR_Success 0
#define NERR_DCNotFound 2453

uint32_t NetGetDCName(const uint16_t *serverName, const uint16_t *domainName, uint16_t **buffer)
{
	char name[256];
	size_t n = 0;
	struct addrinfo *found;

	*buffer = NULL;
	if (domainName != NULL && domainName[0] != 0) {
		for (; domainName[n] != 0; n++) {
			if (n + 1 == sizeof name || domainName[n] > 127)
				return NERR_DCNotFound;
			name[n] = (char)domainName[n];
		}
		name[n] = 0;
	} else {
		const char *logonDomain = getenv("USERDNSDOMAIN");
		if (logonDomain == NULL || logonDomain[0] == 0 || strlen(logonDomain) >= sizeof name)
			return NERR_DCNotFound;
		strcpy(name, logonDomain);
	}
	/* LDAP search of the root DSE ("", base scope, (objectClass=*)) for the attribute dnsHostName. */
	static const unsigned char search[] = { 0x30, 0x32, 0x02, 0x01, 0x01, 0x63, 0x2d, 0x04, 0x00, 0x0a, 0x01, 0x00, 0x0a, 0x01, 0x00,
		0x02, 0x01, 0x00, 0x02, 0x01, 0x00, 0x01, 0x01, 0x00, 0x87, 0x0b, 'o', 'b', 'j', 'e', 'c', 't', 'C', 'l', 'a', 's', 's',
		0x30, 0x0d, 0x04, 0x0b, 'd', 'n', 's', 'H', 'o', 's', 't', 'N', 'a', 'm', 'e' };
	unsigned char answer[4096], *v = NULL;
	struct addrinfo hints = { .ai_socktype = SOCK_STREAM };
	struct timeval wait = { 5, 0 };
	size_t got = 0;
	ssize_t r;
	if (getaddrinfo(name, "389", &hints, &found) != 0)
		return NERR_DCNotFound;
	int s = socket(found->ai_family, SOCK_STREAM, 0);
	setsockopt(s, SOL_SOCKET, SO_RCVTIMEO, &wait, sizeof wait);
	if (connect(s, found->ai_addr, found->ai_addrlen) == 0 && send(s, search, sizeof search, 0) == sizeof search)
		/* The entry's attribute: "dnsHostName", SET { OCTET STRING value }. */
		while (v == NULL && got < sizeof answer && (r = recv(s, answer + got, sizeof answer - got, 0)) > 0) {
			got += r;
			v = memmem(answer, got, "dnsHostName", 11);
			if (v != NULL && (v + 15 > answer + got || v[11] != 0x31 || v + 15 + v[14] > answer + got))
				v = NULL;
		}
	close(s);
	freeaddrinfo(found);
	if (v == NULL)
		return NERR_DCNotFound;
	for (n = 0; n < v[14] && v[15 + n] != '.'; n++)
		name[n] = (char)toupper(v[15 + n]);
	name[n] = 0;

	*buffer = malloc((n + 3) * sizeof(uint16_t));
	(*buffer)[0] = (*buffer)[1] = '\\';
	for (size_t i = 0; i <= n; i++)
		(*buffer)[i + 2] = (unsigned char)name[i];
	return NERR_Success;
}

uint32_t NetApiBufferFree(void *buffer)
{
	free(buffer);
	return NERR_Success;
}
