/*
 * Stand-in for the two Netapi32.dll (Win32) calls the portal makes to find a domain controller (the AD browser
 * ADBrowser.aspx.cs and Core/AD.cs): NetGetDCName and NetApiBufferFree. Linux has no Netapi32, so Mono loads this
 * library instead (built as libNetapi32.so beside the portal's assemblies).
 * NetGetDCName answers "\\name" in a UTF-16 buffer it allocates: the name is the domain asked for, or for a null or
 * empty domain the machine's logon domain from USERDNSDOMAIN, as long as that name resolves (a domain's name leads
 * to its controllers); the server asked is not consulted. Otherwise it returns NERR_DCNotFound, which the callers
 * check. NetApiBufferFree frees the buffer.
 */
#include <netdb.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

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
		n = strlen(name);
	}
	if (getaddrinfo(name, NULL, NULL, &found) != 0)
		return NERR_DCNotFound;
	freeaddrinfo(found);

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
