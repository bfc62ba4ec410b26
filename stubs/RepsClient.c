/*
 * Stand-in for the EAI port server, its client dll RepsClient.dll and the handset behind it; none
 * of them is the real one. Everything runs in the calling process: RepsStartServer only marks the
 * server as running, and the handset is a 240 x 320 RGB565 screen with its display memory task,
 * one 64 KiB memory per memory id and nothing else. Each export has the signature of its delegate
 * in src/EaiPortDll/EaiPortServer.cs.
 */
#include <stdint.h>
#include <string.h>

enum {
    SUCCESS = 0, NO_DATA = 1, PID_TAKEN = 2, SERVER_NOT_FOUND = 3, OUT_OF_MEMORY = 4,
    BROKEN_CONNECTION = 5, SERVER_TIMEOUT = 8, CONNECTION_REFUSED = 10, UNSUPPORTED_PID = 11, INVALID_TL = 16,
    UNSPECIFIED = 19
};
enum { TLTYPE_DISABLED = 0, TLTYPE_UART = 1, TLTYPE_MAX = 8, TL_PARAMETERS_SIZE = 72, CLIENT_PID_OFFSET = 32 };

/* The handset's tasks, primitives and display memory configuration values, as MainForm has them. */
enum { EAI_TASK = 0x00, DISPLAY_MEMORY_TASK = 0x45, PING_PONG_IND = 0xFF00 };
enum {
    READ_START_REQ = 0x9225, READ_STOP_REQ = 0x9227, READ_PACKET_REQ = 0x9229,
    WRITE_START_REQ = 0x922B, WRITE_STOP_REQ = 0x922D, WRITE_PACKET_REQ = 0x922F, CONFIG_REQ = 0x9231
};
enum { CFG_REQ_ENABLE = 0, CFG_REQ_DISABLE = 1, CFG_REQ_GETSTATUS = 2 };
enum { CFG_SUCCESS = 1, CFG_FAIL = 2, CFG_SERRAM_ENABLED = 3, CFG_SERRAM_DISABLED = 4 };

enum { COLS = 240, ROWS = 320, MAX_BYTES_DATA_BUFFER = 960, PACKET_MAX = 1024 };
enum { MEMORY_IDS = 6, MEMORY_SIZE = 0x10000, RAM_ID = 0, NVS_ID = 2 };
enum { MAX_CONNECTIONS = 16, QUEUE_LENGTH = 8 };

struct connection {
    intptr_t handle;            /* 0: the slot is free */
    uint8_t pid;
    int queued;                 /* replies of RepsSendPacketToServer waiting for RepsGetPacketFromServer */
    uint32_t queue_size[QUEUE_LENGTH];
    uint8_t queue[QUEUE_LENGTH][PACKET_MAX];
};

static int running;
static intptr_t last_handle;
static struct connection connections[MAX_CONNECTIONS];
static uint32_t tl_type;
static uint8_t tl_parameters[TL_PARAMETERS_SIZE];

static int screen_ready;
static uint16_t screen[ROWS][COLS];
static int serram_enabled = 1;
static uint8_t memories[MEMORY_IDS][MEMORY_SIZE];

/* The texts of the comments in EaiPortServer.cs, by error code. */
static const char *error_strings[] = {
    "Success",
    "There is no data on the named pipe to be read",
    "Error due to program id taken",
    "Unsuccessful in finding the REPS server executable",
    "Error due to memory allocation failure",
    "Error due to broken IPC connection",
    "The name of the REPS server is used by another application",
    "The start server name is too long",
    "Error due to server timeout",
    "The Dll and the server are not of same version",
    "Error due to REPS server being busy",
    "Unsupported program id",
    "Failed to start server",
    "The server is not responding to start signal",
    "The REPS server fails to set the transport layer",
    "The transport layer is busy and hence cannot be switched",
    "An invalid transport layer is requested or the transport layer is busy",
    "Failed to get the transport layer",
    "Unable to get version because version length mismatch",
    "Error due to reason not specified",
    "Error due to REPS dll not found"
};

static void put16(uint8_t *at, uint32_t value)
{
    at[0] = (uint8_t)value;
    at[1] = (uint8_t)(value >> 8);
}

static void put32(uint8_t *at, uint32_t value)
{
    put16(at, value);
    put16(at + 2, value >> 16);
}

static uint16_t get16(const uint8_t *at)
{
    return (uint16_t)(at[0] | at[1] << 8);
}

static struct connection *find(void *ci)
{
    int i;
    for (i = 0; running && ci && i < MAX_CONNECTIONS; i++)
        if (connections[i].handle == (intptr_t)ci)
            return &connections[i];
    return NULL;
}

static int pid_taken(uint8_t pid)
{
    int i;
    for (i = 0; i < MAX_CONNECTIONS; i++)
        if (connections[i].handle && connections[i].pid == pid)
            return 1;
    return 0;
}

/* The connection of ci, in *c; the handset is unreachable while the transport layer is disabled. */
static uint32_t reach(void *ci, struct connection **c)
{
    *c = find(ci);
    if (!*c)
        return BROKEN_CONNECTION;
    return tl_type == TLTYPE_DISABLED ? SERVER_TIMEOUT : SUCCESS;
}

static void *connect_client(uint8_t *error_code, uint8_t pid)
{
    int i;
    uint32_t error = SERVER_NOT_FOUND;
    void *handle = NULL;

    if (running) {
        error = CONNECTION_REFUSED;
        for (i = 0; i < MAX_CONNECTIONS; i++) {
            if (!connections[i].handle) {
                memset(&connections[i], 0, sizeof connections[i]);
                connections[i].handle = ++last_handle;
                connections[i].pid = pid;
                handle = (void *)connections[i].handle;
                error = SUCCESS;
                break;
            }
        }
    }
    put32(error_code, error);
    return handle;
}

void *RepsConnectLocalAutoPid(uint8_t *error_code, const uint8_t *name, uint8_t *programid)
{
    int pid = *programid;

    if (pid_taken((uint8_t)pid))
        for (pid = 1; pid < 256 && pid_taken((uint8_t)pid); pid++)
            ;
    if (pid == 256) {
        put32(error_code, PID_TAKEN);
        return NULL;
    }
    *programid = (uint8_t)pid;
    return connect_client(error_code, (uint8_t)pid);
}

void *RepsConnectLocal(uint8_t *error_code, const uint8_t *name, uint8_t programid)
{
    if (pid_taken(programid)) {
        put32(error_code, PID_TAKEN);
        return NULL;
    }
    return connect_client(error_code, programid);
}

void RepsDisconnect(void *ci)
{
    struct connection *c = find(ci);
    if (c)
        c->handle = 0;
}

uint32_t RepsStartServer(const uint8_t *exe, const uint8_t *name, uint32_t flags)
{
    if (!running) {
        tl_type = TLTYPE_UART;
        memset(tl_parameters, 0, sizeof tl_parameters);
        running = 1;
    }
    return SUCCESS;
}

uint32_t RepsStopServer(void *ci)
{
    if (!find(ci))
        return BROKEN_CONNECTION;
    running = 0;
    memset(connections, 0, sizeof connections);
    return SUCCESS;
}

uint32_t RepsGetTransportLayer(void *ci, uint8_t *type, uint8_t *parameters)
{
    struct connection *c = find(ci);
    if (!c)
        return BROKEN_CONNECTION;
    put32(type, tl_type);
    memcpy(parameters, tl_parameters, sizeof tl_parameters);
    put32(parameters + CLIENT_PID_OFFSET, c->pid);
    return SUCCESS;
}

uint32_t RepsSetTransportLayer(void *ci, uint32_t type, const uint8_t *parameters)
{
    if (!find(ci))
        return BROKEN_CONNECTION;
    if (type >= TLTYPE_MAX)
        return INVALID_TL;
    tl_type = type;
    memcpy(tl_parameters, parameters, sizeof tl_parameters);
    return SUCCESS;
}

uint32_t RepsGetClientDllVersion(uint8_t *version)
{
    put32(version, 1);
    put32(version + 4, 0);
    put32(version + 8, 0);
    put32(version + 12, 0);
    return SUCCESS;
}

uint32_t RepsGetServerVersion(void *ci, uint8_t *version)
{
    if (!find(ci))
        return BROKEN_CONNECTION;
    return RepsGetClientDllVersion(version);
}

/* The handset's screen starts as a pattern computed from x and y. */
static void start_screen(void)
{
    int x, y;
    for (y = 0; y < ROWS; y++)
        for (x = 0; x < COLS; x++)
            screen[y][x] = (uint16_t)((x * 32 / COLS) << 11 | (y * 64 / ROWS) << 5 | ((x + y) & 31));
    screen_ready = 1;
}

/* Clips the rectangle X1, Y1, X2, Y2 (inclusive) at the given place to the screen; gives its pixel count. */
static uint32_t clip(uint8_t *rectangle)
{
    uint16_t x1 = get16(rectangle), y1 = get16(rectangle + 2);
    uint16_t x2 = get16(rectangle + 4), y2 = get16(rectangle + 6);

    if (x2 >= COLS)
        put16(rectangle + 4, x2 = COLS - 1);
    if (y2 >= ROWS)
        put16(rectangle + 6, y2 = ROWS - 1);
    return x1 > x2 || y1 > y2 ? 0 : (uint32_t)(x2 - x1 + 1) * (y2 - y1 + 1);
}

/* Copies count pixels of the rectangle, row by row, from the screen into data, or into the screen from data. */
static void copy_pixels(const uint8_t *rectangle, uint32_t count, uint8_t *data, int into_screen)
{
    uint32_t i = 0, x, y;

    for (y = get16(rectangle + 2); i < count * 2 && y <= get16(rectangle + 6); y++)
        for (x = get16(rectangle); i < count * 2 && x <= get16(rectangle + 4); x++, i += 2)
            if (into_screen)
                screen[y][x] = get16(data + i);
            else
                put16(data + i, screen[y][x]);
}

/*
 * The handset: answers a packet of MainForm's shape (program id, task, primitive low and high
 * byte, payload) with a reply of the same shape in reply; gives the reply's length, or 0 when it
 * does not answer.
 */
static uint32_t handset(const struct connection *c, const uint8_t *packet, uint32_t size, uint8_t *reply)
{
    uint16_t primitive;
    uint32_t count;
    uint8_t *rectangle = reply + 5;

    if (!screen_ready)
        start_screen();
    if (size < 4 || size > PACKET_MAX)
        return 0;
    primitive = get16(packet + 2);
    if (packet[1] != (primitive == PING_PONG_IND ? EAI_TASK : DISPLAY_MEMORY_TASK))
        return 0;
    reply[0] = c->pid;
    reply[1] = packet[1];
    if (primitive == PING_PONG_IND) {
        memcpy(reply + 2, packet + 2, size - 2);
        return size;
    }
    put16(reply + 2, primitive + 1u);
    reply[4] = 0;   /* status */

    switch (primitive) {
    case CONFIG_REQ:
        if (size < 5)
            return 0;
        if (packet[4] == CFG_REQ_GETSTATUS)
            reply[5] = serram_enabled ? CFG_SERRAM_ENABLED : CFG_SERRAM_DISABLED;
        else if (packet[4] == CFG_REQ_ENABLE || packet[4] == CFG_REQ_DISABLE) {
            serram_enabled = packet[4] == CFG_REQ_ENABLE;
            reply[5] = CFG_SUCCESS;
        } else
            reply[5] = CFG_FAIL;
        return 6;

    case READ_START_REQ:
        put32(reply + 5, MAX_BYTES_DATA_BUFFER);
        put16(reply + 9, ROWS);
        put16(reply + 11, COLS);
        return 13;

    case READ_PACKET_REQ:
        if (size < 12)
            return 0;
        memcpy(rectangle, packet + 4, 8);
        count = clip(rectangle);
        /* No more rows than the data buffer holds. */
        if (count * 2 > MAX_BYTES_DATA_BUFFER) {
            count = (uint32_t)(get16(rectangle + 4) - get16(rectangle) + 1);
            put16(rectangle + 6, get16(rectangle + 2) + MAX_BYTES_DATA_BUFFER / (count * 2) - 1);
            count = clip(rectangle);
        }
        copy_pixels(rectangle, count, reply + 13, 0);
        return 13 + count * 2;

    case WRITE_START_REQ:
        put32(reply + 5, MAX_BYTES_DATA_BUFFER);
        return 9;

    case WRITE_PACKET_REQ:
        if (size < 12)
            return 0;
        memcpy(rectangle, packet + 4, 8);
        count = clip(rectangle);
        if (count > (size - 12) / 2)
            count = (size - 12) / 2;
        copy_pixels(rectangle, count, (uint8_t *)packet + 12, 1);
        return 13;

    case READ_STOP_REQ:
    case WRITE_STOP_REQ:
        return 5;
    }
    return 0;
}

uint32_t RepsSendPacketToServerAndWait(void *ci, uint32_t timeout, const uint8_t *packet, uint32_t size,
                                       uint16_t rx_primitive, uint8_t *rx_packet, uint8_t *rx_size)
{
    struct connection *c;
    uint8_t reply[PACKET_MAX];
    uint32_t length, status = reach(ci, &c);

    if (status != SUCCESS)
        return status;
    length = handset(c, packet, size, reply);
    if (!length || get16(reply + 2) != rx_primitive)
        return SERVER_TIMEOUT;
    memcpy(rx_packet, reply, length);
    put32(rx_size, length);
    return SUCCESS;
}

uint32_t RepsSendPacketToServer(void *ci, const uint8_t *packet, uint32_t size)
{
    struct connection *c;
    uint32_t length, status = reach(ci, &c);

    if (status != SUCCESS)
        return status;
    if (c->queued == QUEUE_LENGTH)
        return OUT_OF_MEMORY;
    length = handset(c, packet, size, c->queue[c->queued]);
    if (length)
        c->queue_size[c->queued++] = length;
    return SUCCESS;
}

uint32_t RepsGetPacketFromServer(void *ci, uint8_t *packet, uint8_t *size)
{
    struct connection *c = find(ci);

    put32(size, 0);
    if (!c)
        return BROKEN_CONNECTION;
    if (!c->queued)
        return NO_DATA;
    memcpy(packet, c->queue[0], c->queue_size[0]);
    put32(size, c->queue_size[0]);
    c->queued--;
    memmove(c->queue, c->queue[1], sizeof c->queue[0] * c->queued);
    memmove(c->queue_size, c->queue_size + 1, sizeof c->queue_size[0] * c->queued);
    return SUCCESS;
}

static const char hex_digits[] = "0123456789ABCDEF0123456789abcdef";

static int hex_digit(uint8_t character)
{
    const char *at = character ? strchr(hex_digits, character) : NULL;
    return at ? (int)(at - hex_digits) % 16 : -1;
}

uint32_t RepsStrSendPacketQuery(void *ci, uint32_t timeout, const uint8_t *text, uint16_t rx_primitive,
                                uint8_t *rx_text, uint32_t rx_text_size)
{
    uint8_t packet[PACKET_MAX], reply[PACKET_MAX], size[4];
    uint32_t length = 0, i, status;

    for (; length < PACKET_MAX && hex_digit(text[0]) >= 0 && hex_digit(text[1]) >= 0; text += 2)
        packet[length++] = (uint8_t)(hex_digit(text[0]) * 16 + hex_digit(text[1]));
    status = RepsSendPacketToServerAndWait(ci, timeout, packet, length, rx_primitive, reply, size);
    if (status != SUCCESS || !rx_text_size)
        return status;
    length = get16(size);
    for (i = 0; i + 1 < rx_text_size && i < length * 2; i++)
        rx_text[i] = (uint8_t)hex_digits[i % 2 ? reply[i / 2] & 15 : reply[i / 2] >> 4];
    rx_text[i] = 0;
    return SUCCESS;
}

uint32_t RepsTestTargetConnection(void *ci, uint32_t timeout)
{
    struct connection *c;
    return reach(ci, &c);
}

/* The place of length bytes at address in memory id, in *at. */
static uint32_t memory_at(void *ci, uint16_t id, uint32_t address, uint8_t length, uint8_t **at)
{
    struct connection *c;
    uint32_t status = reach(ci, &c);

    if (status != SUCCESS)
        return status;
    if (id >= MEMORY_IDS || (uint64_t)address + length > MEMORY_SIZE)
        return UNSPECIFIED;
    *at = memories[id] + address;
    return SUCCESS;
}

uint32_t RepsMemoryRead(void *ci, uint32_t timeout, uint16_t id, uint32_t address, uint8_t length, uint8_t *buffer)
{
    uint8_t *at;
    uint32_t status = memory_at(ci, id, address, length, &at);
    if (status == SUCCESS)
        memcpy(buffer, at, length);
    return status;
}

uint32_t RepsMemoryWrite(void *ci, uint32_t timeout, uint16_t id, uint32_t address, uint8_t length, const uint8_t *data)
{
    uint8_t *at;
    uint32_t status = memory_at(ci, id, address, length, &at);
    if (status == SUCCESS)
        memcpy(at, data, length);
    return status;
}

uint32_t RepsMemorySet(void *ci, uint32_t timeout, uint16_t id, uint32_t address, uint8_t length, uint8_t value)
{
    uint8_t *at;
    uint32_t status = memory_at(ci, id, address, length, &at);
    if (status == SUCCESS)
        memset(at, value, length);
    return status;
}

uint32_t RepsRamRead(void *ci, uint32_t timeout, uint32_t address, uint8_t length, uint8_t *buffer)
{
    return RepsMemoryRead(ci, timeout, RAM_ID, address, length, buffer);
}

uint32_t RepsRamWrite(void *ci, uint32_t address, uint8_t length, const uint8_t *data)
{
    return RepsMemoryWrite(ci, 0, RAM_ID, address, length, data);
}

uint32_t RepsRamSet(void *ci, uint32_t timeout, uint16_t address, uint8_t length, uint8_t value)
{
    return RepsMemorySet(ci, timeout, RAM_ID, address, length, value);
}

uint32_t RepsNvsRead(void *ci, uint32_t timeout, uint16_t address, uint8_t length, uint8_t *buffer)
{
    return RepsMemoryRead(ci, timeout, NVS_ID, address, length, buffer);
}

uint32_t RepsNvsWrite(void *ci, uint32_t timeout, uint16_t address, uint8_t length, const uint8_t *data)
{
    return RepsMemoryWrite(ci, timeout, NVS_ID, address, length, data);
}

const char *RepsGetErrorString(uint32_t error)
{
    return error < sizeof error_strings / sizeof error_strings[0] ? error_strings[error] : "Unknown error";
}

uint32_t RepsGetSwBuildInfo(void *ci, uint32_t timeout, uint8_t **programmer_id, uint8_t **version_hex,
                            uint8_t **version_string, uint8_t **link_date, uint8_t **release_label_length,
                            uint8_t **release_label)
{
    struct connection *c;
    uint32_t status = reach(ci, &c);

    /* The build info goes to the program id in the first byte, which must be a client's. */
    if (status == SUCCESS && !pid_taken((*programmer_id)[0]))
        return UNSUPPORTED_PID;
    return status;
}
