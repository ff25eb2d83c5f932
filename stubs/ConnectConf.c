/* Stand-in for ConnectConf.dll, the native S7 server library that ConnectConf (002_MYCONF) calls
   and that cannot be had. It is a small S7 server over ISO-on-TCP (RFC 1006) for one client at a
   time, on port 102 or on the port in CONNECTCONF_PORT. It answers the COTP connection request and
   the setup-communication job itself and hands each read-var and write-var job to its caller as
   items. Built with gcc into libConnectConf.so beside the program, where Mono finds it for
   "ConnectConf.dll". */
#include <arpa/inet.h>
#include <netinet/in.h>
#include <poll.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

/* Matches ConnectConf.item_t's sequential layout. */
typedef struct {
    unsigned char area;
    unsigned int db;
    unsigned char transportSize;
    unsigned int bytepos;
    unsigned char bitpos;
    unsigned int length;
    unsigned char retCode;
    unsigned char buf[1024];
} item_t;

enum { TS_BIT = 1, TS_REAL = 8, MAX_PDU = 480, MAX_ITEMS = 255 };

static int listenFd = -1, clientFd = -1, itemCount;
static struct sockaddr_in clientAddr;
static unsigned char request[65536], pduRef[2];
static unsigned char response[7 + 12 + 2 + MAX_ITEMS * (4 + 1024 + 1)];

static unsigned get16(const unsigned char *p) { return p[0] << 8 | p[1]; }

static void put16(unsigned char *p, unsigned v) { p[0] = v >> 8; p[1] = v & 0xFF; }

static int readable(int fd, int ms)
{
    struct pollfd p = { fd, POLLIN, 0 };
    return poll(&p, 1, ms) > 0;
}

/* Bytes of one element of an S7 transport size. */
static unsigned elementSize(unsigned char transportSize)
{
    switch (transportSize) {
    case 4: case 5: case 28: case 29: return 2;
    case 6: case 7: case 8: return 4;
    default: return 1;
    }
}

/* Sends response[0..end) as a TPKT. */
static void sendPacket(const unsigned char *end)
{
    int len = end - response;
    response[0] = 3;
    response[1] = 0;
    put16(response + 2, len);
    send(clientFd, response, len, MSG_NOSIGNAL);
}

/* Sends the ack-data of the last job: COTP data, S7 header, then the parameters and data that
   the caller has put from response + 19 up to end. */
static void sendAck(int paramLen, const unsigned char *end)
{
    unsigned char *s7 = response + 7;
    response[4] = 2;
    response[5] = 0xF0;
    response[6] = 0x80;
    s7[0] = 0x32;
    s7[1] = 3;
    s7[2] = s7[3] = 0;
    memcpy(s7 + 4, pduRef, 2);
    put16(s7 + 6, paramLen);
    put16(s7 + 8, end - (s7 + 12 + paramLen));
    s7[10] = s7[11] = 0;
    sendPacket(end);
}

int startNoDaveServer(void)
{
    socklen_t len = sizeof clientAddr;
    if (listenFd < 0) {
        const char *port = getenv("CONNECTCONF_PORT");
        struct sockaddr_in addr;
        int one = 1;
        listenFd = socket(AF_INET, SOCK_STREAM, 0);
        if (listenFd < 0)
            return 1;
        setsockopt(listenFd, SOL_SOCKET, SO_REUSEADDR, &one, sizeof one);
        memset(&addr, 0, sizeof addr);
        addr.sin_family = AF_INET;
        addr.sin_port = htons(port ? atoi(port) : 102);
        addr.sin_addr.s_addr = htonl(INADDR_ANY);
        if (bind(listenFd, (struct sockaddr *)&addr, sizeof addr) < 0)
            return 2;
        if (listen(listenFd, 1) < 0)
            return 3;
    }
    if (!readable(listenFd, 1000))
        return -1;
    clientFd = accept(listenFd, (struct sockaddr *)&clientAddr, &len);
    return clientFd < 0 ? -1 : 0;
}

int cleanUpNoDaveServer(void)
{
    if (clientFd >= 0)
        close(clientFd);
    if (listenFd >= 0)
        close(listenFd);
    clientFd = listenFd = -1;
    return 0;
}

int getItemCount(void)
{
    return itemCount;
}

void getClientAddress(char *address)
{
    inet_ntop(AF_INET, &clientAddr.sin_addr, address, 25);
}

/* Answers a connection request with a connection confirm that carries its parameters back. */
static void confirmConnection(int cotpLen)
{
    memcpy(response + 4, request + 4, cotpLen);
    response[5] = 0xD0;
    memcpy(response + 6, request + 8, 2);
    put16(response + 8, 1);
    sendPacket(response + 4 + cotpLen);
}

/* Reads the item specifications of a read-var or write-var job, and for a write its data. */
static int readItems(item_t *item, const unsigned char *param, const unsigned char *data, const unsigned char *end)
{
    int i, n = param[1];
    if (n > MAX_ITEMS || param + 2 + 12 * n > end)
        return 0;
    for (i = 0; i < n; i++) {
        const unsigned char *spec = param + 2 + 12 * i;
        unsigned address = spec[9] << 16 | spec[10] << 8 | spec[11];
        item[i].transportSize = spec[3];
        item[i].length = get16(spec + 4) * elementSize(spec[3]);
        item[i].db = get16(spec + 6);
        item[i].area = spec[8];
        item[i].bytepos = address >> 3;
        item[i].bitpos = address & 7;
        item[i].retCode = 0xFF;
        if (param[0] == 5 && data + 4 <= end) {
            /* return code, transport size, length (bits for 3 and 4), value, pad to even */
            unsigned bytes = get16(data + 2), copy;
            if (data[1] == 3 || data[1] == 4)
                bytes = (bytes + 7) / 8;
            copy = bytes;
            if (copy > (unsigned)(end - data - 4))
                copy = end - data - 4;
            if (copy > sizeof item[i].buf)
                copy = sizeof item[i].buf;
            memcpy(item[i].buf, data + 4, copy);
            data += 4 + bytes + (bytes & 1);
        }
    }
    return n;
}

int waitForRequests(item_t *item, int *reqType)
{
    unsigned len;
    const unsigned char *s7, *param, *end;
    if (clientFd < 0)
        return -1;
    if (!readable(clientFd, 100))
        return 0;
    if (recv(clientFd, request, 4, MSG_WAITALL) != 4)
        return -1;
    len = get16(request + 2);
    if (len < 7 || recv(clientFd, request + 4, len - 4, MSG_WAITALL) != (ssize_t)(len - 4))
        return -1;
    end = request + len;
    if (request[5] == 0xE0 && request[4] + 1u <= len - 4) {
        confirmConnection(request[4] + 1);
        return 0;
    }
    s7 = request + 4 + request[4] + 1;
    if (request[5] != 0xF0 || s7 + 12 > end || s7[0] != 0x32 || s7[1] != 1)
        return 0;
    memcpy(pduRef, s7 + 4, 2);
    param = s7 + 10;
    if (param[0] == 0xF0 && param + 8 <= end) {
        unsigned char *answer = response + 19;
        unsigned pdu = get16(param + 6);
        memcpy(answer, param, 6);
        put16(answer + 6, pdu < MAX_PDU ? pdu : MAX_PDU);
        sendAck(8, answer + 8);
        return 0;
    }
    if (param[0] != 4 && param[0] != 5)
        return 0;
    itemCount = readItems(item, param, param + get16(s7 + 6), end);
    *reqType = param[0];
    return itemCount;
}

void sendReadResponse(item_t *item)
{
    unsigned char *data = response + 21;
    int i;
    response[19] = 4;
    response[20] = itemCount;
    for (i = 0; i < itemCount; i++) {
        unsigned len = item[i].length < sizeof item[i].buf ? item[i].length : sizeof item[i].buf;
        data[0] = item[i].retCode;
        if (item[i].retCode != 0xFF) {
            data[1] = 0;
            put16(data + 2, 0);
            data += 4;
            continue;
        }
        /* the length counts bits, but bytes for a real */
        data[1] = item[i].transportSize == TS_BIT ? 3 : item[i].transportSize == TS_REAL ? 7 : 4;
        put16(data + 2, data[1] == 4 ? len * 8 : len);
        memcpy(data + 4, item[i].buf, len);
        data += 4 + len;
        if ((len & 1) && i < itemCount - 1)
            *data++ = 0;
    }
    sendAck(2, data);
}

void sendWriteResponse(item_t *item)
{
    int i;
    response[19] = 5;
    response[20] = itemCount;
    for (i = 0; i < itemCount; i++)
        response[21 + i] = item[i].retCode;
    sendAck(2, response + 21 + itemCount);
}
