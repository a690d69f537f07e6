/* Stand-in for Windows' iphlpapi.dll, which can't be had here: GetAdaptersInfo only, the one member
 * that NetworkInfo.AdapterInfo calls. It lists this machine's real network adapters that have a
 * hardware address (loopback left out), one record per adapter in the layout of
 * AdapterInfo.AdapterInfoRecord, and answers as the Windows call does: 0, 111 with the needed size
 * when the buffer is too small, 232 when there is no adapter. Built with gcc as libiphlpapi.so. */
#include <ifaddrs.h>
#include <net/if.h>
#include <netpacket/packet.h>
#include <stdint.h>
#include <string.h>
#include <sys/socket.h>

typedef struct AddressListEntry {
    void *Handle;
    char IpAddress[16];
    char IpMask[16];
    int Context;
} AddressListEntry;

typedef struct AdapterInfoRecord {
    struct AdapterInfoRecord *Next;
    int ComboIndex;
    char AdapterName[260];
    char Description[132];
    unsigned int AddressLength;
    unsigned char Address[8];
    int Index;
    unsigned int Type;
    unsigned int DhcpEnabled;
    void *CurrentIpAddress;
    AddressListEntry IpAddressList, GatewayList, DhcpServer;
    int HaveWins;
    AddressListEntry PrimaryWinsServer, SecondaryWinsServer;
    int LeaseObtained, LeaseExpires;
} AdapterInfoRecord;

static int listed(const struct ifaddrs *a)
{
    const struct sockaddr_ll *ll = (const struct sockaddr_ll *)a->ifa_addr;
    return ll && ll->sll_family == AF_PACKET && !(a->ifa_flags & IFF_LOOPBACK) && ll->sll_halen > 0;
}

int GetAdaptersInfo(AdapterInfoRecord *buffer, int64_t *size)
{
    struct ifaddrs *all, *a;
    int64_t count = 0;
    AdapterInfoRecord *record = buffer;

    if (size == NULL)
        return 87;
    if (getifaddrs(&all) != 0)
        return 31;
    for (a = all; a; a = a->ifa_next)
        count += listed(a);
    if (count == 0) {
        freeifaddrs(all);
        return 232;
    }
    if (buffer == NULL || *size < count * (int64_t)sizeof(AdapterInfoRecord)) {
        *size = count * (int64_t)sizeof(AdapterInfoRecord);
        freeifaddrs(all);
        return 111;
    }
    memset(buffer, 0, count * sizeof(AdapterInfoRecord));
    for (a = all; a; a = a->ifa_next) {
        const struct sockaddr_ll *ll = (const struct sockaddr_ll *)a->ifa_addr;
        if (!listed(a))
            continue;
        strncpy(record->AdapterName, a->ifa_name, sizeof(record->AdapterName) - 1);
        strncpy(record->Description, a->ifa_name, sizeof(record->Description) - 1);
        record->AddressLength = ll->sll_halen > 8 ? 8 : ll->sll_halen;
        memcpy(record->Address, ll->sll_addr, record->AddressLength);
        record->Index = record->ComboIndex = ll->sll_ifindex;
        record->Type = ll->sll_hatype == 1 ? 6 : 1; /* ethernet, or other */
        record->Next = --count ? record + 1 : NULL;
        record++;
    }
    freeifaddrs(all);
    return 0;
}
