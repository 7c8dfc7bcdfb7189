/*
 * Stand-in for ips7lnk.dll, the maker's native driver behind IPS7.cs, which cannot be had here.
 * gcc builds it into a shared object named ips7lnk.dll (ips7lnk.targets), which Mono loads from the
 * assembly's folder. It holds only the functions that IPS7.cs imports, with their signatures, and
 * talks to the PLC stand-in (stubs/PlcStandIn) on TCP port 102 of the opened IP address, not in the
 * S7 protocol but in this small one of its own:
 *   request: op u8, area letter u8, DB number u16, start u32, length u32 (little-endian),
 *            then for ops 2, 3 and 6 the bytes (length bytes; one byte for op 3)
 *   reply:   result i32, length u32, then the bytes (at most the length asked for)
 *   ops:     1 read bytes, 2 write bytes, 3 write one bit (start = byte, length = bit number),
 *            4 read identity text (start = which text), 5 read clock, 6 set clock
 *            (clock: 7 x i32 year, month, day, hour, minute, second, ms)
 * At most 240 data bytes go in one exchange; longer reads and writes are split.
 * Result 2: the range lies outside the area, or the DB does not exist.
 */
#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <arpa/inet.h>
#include <netinet/in.h>
#include <netinet/tcp.h>
#include <sys/socket.h>
#include <sys/time.h>

#define MAXREF 64
#define CHUNK 240

enum {
    E_TIMEOUT = -1, E_NORESOURCE = -2, E_REFNOTOPEN = -3, E_SOCKERR = -7, E_RANGEERR = -9,
    E_ACCESSMODE = -10, E_BADDATATYPE = -30, E_PC_S7_DATATYPE_BAD_REL = -31,
    E_SUPPORT_NO_BITARRAY = -33
};

/* S7DataTypes: BIT, BYTE, WORD, INT, DWORD, DINT, REAL, TIMER, COUNTER, STRING */
enum { S7_BIT, S7_BYTE, S7_WORD, S7_INT, S7_DWORD, S7_DINT, S7_REAL, S7_TIMER, S7_COUNTER, S7_STRING };
/* PCDataType: BYTE, WORD16, INT16, WORD32, INT32, FLOAT, DOUBLE, STRING */
enum { PC_BYTE, PC_WORD16, PC_INT16, PC_WORD32, PC_INT32, PC_FLOAT, PC_DOUBLE, PC_STRING };
static const unsigned s7size[] = { 0, 1, 2, 2, 4, 4, 4, 2, 2, 1 };
static const unsigned pcsize[] = { 1, 2, 2, 4, 4, 4, 8, 1 };
static const unsigned timebase[] = { 10, 100, 1000, 10000 };

/* IPS7_RQ_MULTI of IPS7_RQ_MULTI.cs */
#pragma pack(push, 1)
typedef struct {
    int32_t DataArea, DataType, DBNr, Cnt, Start, StartBit, PcDataType, Result, UserData_0, UserData_1;
    void *Data, *pUserData;
} rq_t;
#pragma pack(pop)

typedef struct {
    int used, sock, err;
    char ip[64];
    unsigned rx, tx, conn, alive_interval, alive_time;
} ref_t;
static ref_t refs[MAXREF];

static ref_t *get(int ref) { return ref >= 0 && ref < MAXREF && refs[ref].used ? &refs[ref] : NULL; }
static int tz(int area) { return area == 'T' || area == 'Z'; }
static int area_ok(int area) { return area && strchr("EAMDTZ", area); }

/* drops the socket; err, where not 0, is kept for IPS7GetSockErr */
static int drop(ref_t *r, int ret, int err)
{
    if (err) r->err = err;
    if (r->sock >= 0) close(r->sock);
    r->sock = -1;
    return ret;
}

static void keepalive(ref_t *r)
{
    int on = 1, idle = (r->alive_time + 999) / 1000, intvl = (r->alive_interval + 999) / 1000;
    if (r->sock < 0 || !r->alive_time) return;
    setsockopt(r->sock, SOL_SOCKET, SO_KEEPALIVE, &on, sizeof on);
    setsockopt(r->sock, IPPROTO_TCP, TCP_KEEPIDLE, &idle, sizeof idle);
    setsockopt(r->sock, IPPROTO_TCP, TCP_KEEPINTVL, &intvl, sizeof intvl);
}

static void set_timeout(int sock, int opt, unsigned ms)
{
    struct timeval tv = { ms / 1000, ms % 1000 * 1000 };
    setsockopt(sock, SOL_SOCKET, opt, &tv, sizeof tv);
}

/* 1 while the connection is up; a connection that the peer closed is dropped */
static int alive(ref_t *r)
{
    struct pollfd p = { r->sock, POLLIN, 0 };
    char c;
    if (r->sock >= 0 && poll(&p, 1, 0) > 0 && recv(r->sock, &c, 1, MSG_PEEK | MSG_DONTWAIT) <= 0)
        drop(r, 0, 0);
    return r->sock >= 0;
}

static int connect_plc(ref_t *r)
{
    struct sockaddr_in a = { 0 };
    struct pollfd p;
    int fl, err = 0, n;
    socklen_t len = sizeof err;
    if (alive(r)) return 0;
    a.sin_family = AF_INET;
    a.sin_port = htons(102);
    if (inet_pton(AF_INET, r->ip, &a.sin_addr) != 1) return drop(r, E_SOCKERR, EINVAL);
    if ((r->sock = socket(AF_INET, SOCK_STREAM, 0)) < 0) return drop(r, E_SOCKERR, errno);
    fl = fcntl(r->sock, F_GETFL);
    fcntl(r->sock, F_SETFL, fl | O_NONBLOCK);
    if (connect(r->sock, (struct sockaddr *)&a, sizeof a) < 0) {
        if (errno != EINPROGRESS) return drop(r, E_SOCKERR, errno);
        p.fd = r->sock;
        p.events = POLLOUT;
        do n = poll(&p, 1, r->conn ? (int)r->conn : -1); while (n < 0 && errno == EINTR);
        if (n == 0) return drop(r, E_TIMEOUT, ETIMEDOUT);
        getsockopt(r->sock, SOL_SOCKET, SO_ERROR, &err, &len);
        if (n < 0 || err) return drop(r, E_SOCKERR, n < 0 ? errno : err);
    }
    fcntl(r->sock, F_SETFL, fl);
    set_timeout(r->sock, SO_RCVTIMEO, r->rx);
    set_timeout(r->sock, SO_SNDTIMEO, r->tx);
    keepalive(r);
    return 0;
}

/* sends or receives n bytes whole */
static int io(ref_t *r, int send_it, void *buf, size_t n)
{
    char *b = buf;
    ssize_t k;
    while (n) {
        k = send_it ? send(r->sock, b, n, MSG_NOSIGNAL) : recv(r->sock, b, n, 0);
        if (k > 0) {
            b += k;
            n -= k;
        } else if (k < 0 && errno == EINTR) {
            continue; /* a signal of the runtime, such as Mono's for its GC */
        } else if (k < 0 && (errno == EAGAIN || errno == EWOULDBLOCK)) {
            return drop(r, E_TIMEOUT, 0);
        } else {
            return drop(r, E_SOCKERR, k ? errno : ECONNRESET);
        }
    }
    return 0;
}

/* one request and its reply; returns the stand-in's result or the connection's error */
static int exchange(int ref, int op, int area, unsigned db, unsigned start, unsigned len,
                    const void *out, unsigned out_len, void *in)
{
    ref_t *r = get(ref);
    unsigned char h[12];
    uint16_t db16 = db;
    int32_t res = 0;
    uint32_t n = 0;
    int e;
    if (!r) return E_REFNOTOPEN;
    if ((e = connect_plc(r))) return e;
    h[0] = op;
    h[1] = area;
    memcpy(h + 2, &db16, 2);
    memcpy(h + 4, &start, 4);
    memcpy(h + 8, &len, 4);
    if ((e = io(r, 1, h, 12)) || (out_len && (e = io(r, 1, (void *)out, out_len)))) return e;
    if ((e = io(r, 0, &res, 4)) || (e = io(r, 0, &n, 4)) || (n && (e = io(r, 0, in, n)))) return e;
    return res;
}

/* reads (op 1) or writes (op 2) len bytes, CHUNK bytes an exchange */
static int transfer(int ref, int op, int area, unsigned db, unsigned start, unsigned len,
                    unsigned char *buf)
{
    unsigned k;
    int e;
    for (; len; start += k, len -= k, buf += k) {
        k = len < CHUNK ? len : CHUNK;
        if ((e = exchange(ref, op, area, db, start, k, op == 2 ? buf : NULL, op == 2 ? k : 0, buf)))
            return e;
    }
    return 0;
}

/* timers: S5TIME (time base in bits 12 and 13, three BCD digits) as ms; counters: BCD */
static unsigned from_bcd(unsigned w) { return (w >> 8 & 15) * 100 + (w >> 4 & 15) * 10 + (w & 15); }
static unsigned to_bcd(unsigned v) { v = v > 999 ? 999 : v; return v / 100 << 8 | v / 10 % 10 << 4 | v % 10; }

/* one controller value of S7 type t at p (most significant byte first) */
static double s7_get(int t, const unsigned char *p)
{
    uint32_t u = 0;
    float f;
    unsigned i;
    for (i = 0; i < s7size[t]; i++) u = u << 8 | p[i];
    switch (t) {
    case S7_INT: return (int16_t)u;
    case S7_DINT: return (int32_t)u;
    case S7_REAL: memcpy(&f, &u, 4); return f;
    case S7_TIMER: return (double)from_bcd(u) * timebase[u >> 12 & 3];
    case S7_COUNTER: return from_bcd(u);
    }
    return u;
}

static void s7_set(int t, double v, unsigned char *p)
{
    uint32_t u = (uint32_t)(int64_t)v, base = 0;
    float f = (float)v;
    unsigned i;
    if (t == S7_REAL) memcpy(&u, &f, 4);
    if (t == S7_TIMER) {
        u = v < 0 ? 0 : (uint32_t)v;
        while (base < 3 && u / timebase[base] > 999) base++;
        u = base << 12 | to_bcd(u / timebase[base]);
    }
    if (t == S7_COUNTER) u = to_bcd(v < 0 ? 0 : (uint32_t)v);
    for (i = s7size[t]; i--; u >>= 8) p[i] = (unsigned char)u;
}

static double pc_get(int t, const unsigned char *p)
{
    union { uint8_t b; uint16_t w; int16_t i; uint32_t d; int32_t l; float f; double r; } u;
    memcpy(&u, p, pcsize[t]);
    switch (t) {
    case PC_BYTE: return u.b;
    case PC_WORD16: return u.w;
    case PC_INT16: return u.i;
    case PC_WORD32: return u.d;
    case PC_INT32: return u.l;
    case PC_FLOAT: return u.f;
    }
    return u.r;
}

static void pc_set(int t, double v, unsigned char *p)
{
    union { uint8_t b; uint16_t w; uint32_t d; float f; double r; } u;
    int64_t i = (int64_t)v;
    switch (t) {
    case PC_BYTE: u.b = (uint8_t)i; break;
    case PC_WORD16: case PC_INT16: u.w = (uint16_t)i; break;
    case PC_WORD32: case PC_INT32: u.d = (uint32_t)i; break;
    case PC_FLOAT: u.f = (float)v; break;
    default: u.r = v;
    }
    memcpy(p, &u, pcsize[t]);
}

/* in the timer and counter areas, Start and Cnt count 16-bit elements of that kind */
static int kind(int area, int t)
{ return t == S7_BIT || t == S7_STRING ? t : area == 'T' ? S7_TIMER : area == 'Z' ? S7_COUNTER : t; }
static unsigned offset(int area, unsigned start) { return tz(area) ? start * 2 : start; }

/* reads (op 1) or writes (op 2) cnt values of S7 type t, held in the caller's buf as PC type pc */
static int values(int op, int ref, int area, unsigned db, unsigned start, unsigned cnt, int t, int pc,
                  unsigned char *buf)
{
    unsigned i, n;
    unsigned char *b;
    int e;
    if (!area_ok(area)) return E_RANGEERR;
    t = kind(area, t);
    n = s7size[t];
    b = malloc(cnt * n + 1);
    for (i = 0; op == 2 && i < cnt; i++) s7_set(t, pc_get(pc, buf + i * pcsize[pc]), b + i * n);
    e = transfer(ref, op, area, db, offset(area, start), cnt * n, b);
    for (i = 0; op == 1 && !e && i < cnt; i++) pc_set(pc, s7_get(t, b + i * n), buf + i * pcsize[pc]);
    free(b);
    return e;
}

int IPS7OpenEx(const char *ip, unsigned rack, unsigned slot, unsigned subnet, unsigned mpi,
               unsigned mode, unsigned rx, unsigned tx, unsigned conn)
{
    int i;
    if (mode > 4 && mode != 10 && mode != 11 && mode != 14) return E_ACCESSMODE;
    for (i = 0; i < MAXREF && refs[i].used; i++) ;
    if (i == MAXREF) return E_NORESOURCE;
    memset(&refs[i], 0, sizeof refs[i]);
    refs[i].used = 1;
    refs[i].sock = -1;
    strncpy(refs[i].ip, ip ? ip : "", sizeof refs[i].ip - 1);
    refs[i].rx = rx;
    refs[i].tx = tx;
    refs[i].conn = conn;
    return i;
}

int IPS7Open(const char *ip, unsigned rack, unsigned slot, unsigned rx, unsigned tx, unsigned conn)
{ return IPS7OpenEx(ip, rack, slot, 0, 0, 0, rx, tx, conn); }
int IPS7OpenPG(const char *ip, unsigned rack, unsigned slot, unsigned rx, unsigned tx, unsigned conn)
{ return IPS7OpenEx(ip, rack, slot, 0, 0, 1, rx, tx, conn); }
int IPS7OpenS7200(const char *ip, unsigned rack, unsigned slot, unsigned rx, unsigned tx, unsigned conn)
{ return IPS7OpenEx(ip, rack, slot, 0, 0, 2, rx, tx, conn); }

int IPS7Close(int ref)
{
    ref_t *r = get(ref);
    if (!r) return E_REFNOTOPEN;
    drop(r, 0, 0);
    r->used = 0;
    return 0;
}

int IPS7GetSockErr(int ref) { ref_t *r = get(ref); return r ? r->err : E_REFNOTOPEN; }
int IPS7GetConnectStatus(int ref) { ref_t *r = get(ref); return r ? alive(r) : E_REFNOTOPEN; }

int IPS7Connect(int ref)
{
    ref_t *r = get(ref);
    int e;
    if (!r) return E_REFNOTOPEN;
    return (e = connect_plc(r)) ? e : 1;
}

int IPS7SetKeepAlive(int ref, unsigned interval, unsigned time)
{
    ref_t *r = get(ref);
    if (!r) return E_REFNOTOPEN;
    r->alive_interval = interval;
    r->alive_time = time;
    keepalive(r);
    return 0;
}

int IPS7RdB(int ref, unsigned area, unsigned db, unsigned start, unsigned cnt, void *buf)
{ return values(1, ref, area, db, start, cnt, S7_BYTE, PC_BYTE, buf); }
int IPS7WrB(int ref, unsigned area, unsigned db, unsigned start, unsigned cnt, const void *buf)
{ return values(2, ref, area, db, start, cnt, S7_BYTE, PC_BYTE, (void *)buf); }
int IPS7RdPlcW(int ref, unsigned area, unsigned db, unsigned start, unsigned cnt, void *buf)
{ return values(1, ref, area, db, start, cnt, S7_WORD, PC_WORD16, buf); }
int IPS7WrPlcW(int ref, unsigned area, unsigned db, unsigned start, unsigned cnt, const void *buf)
{ return values(2, ref, area, db, start, cnt, S7_WORD, PC_WORD16, (void *)buf); }
int IPS7RdDW(int ref, unsigned area, unsigned db, unsigned start, unsigned cnt, void *buf)
{ return values(1, ref, area, db, start, cnt, S7_DWORD, PC_WORD32, buf); }
int IPS7WrDW(int ref, unsigned area, unsigned db, unsigned start, unsigned cnt, const void *buf)
{ return values(2, ref, area, db, start, cnt, S7_DWORD, PC_WORD32, (void *)buf); }
int IPS7RdReal(int ref, unsigned area, unsigned db, unsigned start, unsigned cnt, void *buf)
{ return values(1, ref, area, db, start, cnt, S7_REAL, PC_DOUBLE, buf); }
int IPS7WrReal(int ref, unsigned area, unsigned db, unsigned start, unsigned cnt, const void *buf)
{ return values(2, ref, area, db, start, cnt, S7_REAL, PC_DOUBLE, (void *)buf); }

/* S7 STRING: maximum length, current length, characters */
int IPS7RdStr(int ref, unsigned area, unsigned db, unsigned start, unsigned cnt, char *buf)
{
    unsigned char h[2];
    unsigned n;
    int e;
    if (!area_ok(area)) return E_RANGEERR;
    if ((e = transfer(ref, 1, area, db, start, 2, h))) return e;
    n = h[1] < cnt ? h[1] : cnt;
    if (!(e = transfer(ref, 1, area, db, start + 2, n, (unsigned char *)buf))) buf[n] = 0;
    return e;
}

int IPS7WrStr(int ref, unsigned area, unsigned db, unsigned start, const char *str)
{
    unsigned char b[256];
    size_t n = strlen(str);
    int e;
    if (!area_ok(area)) return E_RANGEERR;
    if ((e = transfer(ref, 1, area, db, start, 1, b))) return e;
    if (!b[0]) b[0] = 254;
    b[1] = n < b[0] ? n : b[0];
    memcpy(b + 2, str, b[1]);
    return transfer(ref, 2, area, db, start, b[1] + 2u, b);
}

static int check_bit(unsigned area, unsigned bit)
{ return !area_ok(area) || bit > 7 ? E_RANGEERR : tz(area) ? E_SUPPORT_NO_BITARRAY : 0; }

int IPS7RdBit(int ref, unsigned area, unsigned db, unsigned byte, unsigned bit, unsigned char *buf)
{
    unsigned char b;
    int e = check_bit(area, bit);
    if (!e && !(e = transfer(ref, 1, area, db, byte, 1, &b))) *buf = b >> bit & 1;
    return e;
}

int IPS7WrBit(int ref, unsigned area, unsigned db, unsigned byte, unsigned bit, unsigned value)
{
    unsigned char v = value != 0;
    int e = check_bit(area, bit);
    return e ? e : exchange(ref, 3, area, db, byte, bit, &v, 1, NULL);
}

int IPS7SetBit(int ref, unsigned area, unsigned db, unsigned byte, unsigned bit)
{ return IPS7WrBit(ref, area, db, byte, bit, 1); }
int IPS7ResetBit(int ref, unsigned area, unsigned db, unsigned byte, unsigned bit)
{ return IPS7WrBit(ref, area, db, byte, bit, 0); }

/* checks one request; gives the controller bytes it covers (a STRING request's Cnt holds the zero) */
static int span(const rq_t *q, unsigned *start, unsigned *len)
{
    int t = q->DataType, pc = q->PcDataType;
    if (t < S7_BIT || t > S7_STRING || pc < PC_BYTE || pc > PC_STRING) return E_BADDATATYPE;
    if ((t == S7_STRING) != (pc == PC_STRING)) return E_PC_S7_DATATYPE_BAD_REL;
    if (!area_ok(q->DataArea)) return E_RANGEERR;
    if (t == S7_BIT && tz(q->DataArea)) return E_SUPPORT_NO_BITARRAY;
    *start = t == S7_BIT || t == S7_STRING ? (unsigned)q->Start : offset(q->DataArea, q->Start);
    *len = t == S7_BIT ? (q->StartBit + q->Cnt + 7) / 8 : t == S7_STRING ? q->Cnt + 1
         : q->Cnt * s7size[kind(q->DataArea, t)];
    return 0;
}

static void convert(const rq_t *q, const unsigned char *b)
{
    int t = kind(q->DataArea, q->DataType), pc = q->PcDataType, i, n;
    unsigned char *d = q->Data;
    if (t == S7_STRING) {
        n = b[1] < q->Cnt - 1 ? b[1] : q->Cnt - 1;
        memset(d, 0, q->Cnt);
        memcpy(d, b + 2, n);
    }
    for (i = 0; t != S7_STRING && i < q->Cnt; i++) {
        n = q->StartBit + i;
        pc_set(pc, t == S7_BIT ? b[n / 8] >> n % 8 & 1 : s7_get(t, b + i * s7size[t]),
               d + i * pcsize[pc]);
    }
}

int IPS7RdMulti(int ref, rq_t *q, unsigned cnt)
{
    unsigned i, start, len;
    unsigned char *b;
    int e;
    if (!get(ref)) return E_REFNOTOPEN;
    for (i = 0; i < cnt; i++) {
        if ((q[i].Result = span(&q[i], &start, &len))) continue;
        b = malloc(len + 1);
        e = transfer(ref, 1, q[i].DataArea, q[i].DBNr, start, len, b);
        if (!e) convert(&q[i], b);
        free(b);
        if (e < 0) {
            for (; i < cnt; i++) q[i].Result = e;
            return e;
        }
        q[i].Result = e;
    }
    return 0;
}

int IPS7RdMultiCalcPacketCnt(int ref, rq_t *q, unsigned cnt)
{
    unsigned i, start, len;
    int n = 0;
    if (!get(ref)) return E_REFNOTOPEN;
    for (i = 0; i < cnt; i++)
        if (!span(&q[i], &start, &len)) n += (len + CHUNK - 1) / CHUNK;
    return n;
}

static int text(int ref, unsigned which, char *str)
{
    memset(str, 0, 512);
    return exchange(ref, 4, 0, 0, which, 511, NULL, 0, str);
}

int IPS7GetPLCName(int ref, char *s) { return text(ref, 0, s); }
int IPS7GetModuleName(int ref, char *s) { return text(ref, 1, s); }
int IPS7GetPlantIdName(int ref, char *s) { return text(ref, 2, s); }
int IPS7GetCopyrightEntry(int ref, char *s) { return text(ref, 3, s); }
int IPS7GetModuleSNr(int ref, char *s) { return text(ref, 4, s); }
int IPS7GetModuleTypeName(int ref, char *s) { return text(ref, 5, s); }
int IPS7GetMMCSNr(int ref, char *s) { return text(ref, 6, s); }
int IPS7GetOEMId(int ref, char *s) { return text(ref, 7, s); }
int IPS7GetLocationDesignation(int ref, char *s) { return text(ref, 8, s); }

int IPS7GetPLCTime(int ref, int *year, int *month, int *day, int *hour, int *min, int *sec, int *ms)
{
    int32_t t[7];
    int e = exchange(ref, 5, 0, 0, 0, sizeof t, NULL, 0, t);
    if (!e) {
        *year = t[0]; *month = t[1]; *day = t[2];
        *hour = t[3]; *min = t[4]; *sec = t[5]; *ms = t[6];
    }
    return e;
}

int IPS7SetPLCTime(int ref, int year, int month, int day, int hour, int min, int sec, int ms)
{
    int32_t t[7] = { year, month, day, hour, min, sec, ms };
    return exchange(ref, 6, 0, 0, 0, sizeof t, t, sizeof t, NULL);
}
