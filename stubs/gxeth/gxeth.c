/* Stand-in for gxeth.dll, the Northwind ETH camera's driver library, which is not here.
 * It simulates the cameras whose ids GXETH_CAMERAS lists (separated by commas), each with the
 * filter wheel of GXETH_FILTERS (name:offset slots separated by commas); both are read on each
 * call, unset means none. Built into libgxeth.so beside the assemblies, where Mono's DllImport
 * of "gxeth.dll" finds it. Windows' unsigned long and long are 32 bits here. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_HANDLES 64

typedef void (*EnumCallBack)(uint32_t Id);

/* Handle h is entry h - 1. */
static struct
{
    int open;
    uint32_t id;
    uint32_t filter;
    float temperature;
} cameras[MAX_HANDLES];

static int is_open(uint32_t h)
{
    return h >= 1 && h <= MAX_HANDLES && cameras[h - 1].open;
}

/* Gives the index-th id of GXETH_CAMERAS, or returns 0 past the last one. */
static int camera_id(int index, uint32_t *id)
{
    const char *s = getenv("GXETH_CAMERAS");
    char *end;
    for (int i = 0; s && *s; i++)
    {
        unsigned long value = strtoul(s, &end, 10);
        if (end == s)
            return 0;
        if (i == index)
        {
            *id = (uint32_t)value;
            return 1;
        }
        s = (*end == ',') ? end + 1 : end;
    }
    return 0;
}

/* Gives the name (at most high characters, when name is not NULL) and the offset of the
 * index-th slot of GXETH_FILTERS, or returns 0 past the last one. */
static int filter_slot(uint32_t index, int32_t high, char *name, int32_t *offset)
{
    const char *s = getenv("GXETH_FILTERS");
    for (uint32_t i = 0; s && *s; i++)
    {
        size_t len = strcspn(s, ":,");
        if (i == index)
        {
            if (name && high >= 0)
            {
                size_t n = len < (size_t)high ? len : (size_t)high;
                memcpy(name, s, n);
                name[n] = 0;
            }
            *offset = (s[len] == ':') ? (int32_t)strtol(s + len + 1, NULL, 10) : 0;
            return 1;
        }
        s = strchr(s, ',');
        if (!s)
            break;
        s++;
    }
    return 0;
}

static uint32_t filter_count(void)
{
    uint32_t n = 0;
    int32_t offset;
    while (filter_slot(n, -1, NULL, &offset))
        n++;
    return n;
}

void RegisterNotifyHWND(uint32_t Handle, void *HWND)
{
}

uint32_t Initialize(uint32_t Id)
{
    uint32_t id;
    for (int i = 0; camera_id(i, &id); i++)
    {
        if (id != Id)
            continue;
        for (uint32_t h = 1; h <= MAX_HANDLES; h++)
        {
            if (!cameras[h - 1].open)
            {
                memset(&cameras[h - 1], 0, sizeof cameras[h - 1]);
                cameras[h - 1].open = 1;
                cameras[h - 1].id = Id;
                return h;
            }
        }
    }
    return 0xffffffff;
}

uint8_t ReadPowerUtilization(uint32_t Handle, float *Utilization)
{
    *Utilization = 0;
    return is_open(Handle);
}

void Release(uint32_t Handle)
{
    if (is_open(Handle))
        cameras[Handle - 1].open = 0;
}

void Enumerate(EnumCallBack e)
{
    uint32_t id;
    for (int i = 0; camera_id(i, &id); i++)
        e(id);
}

uint8_t GetBooleanParameter(uint32_t Handle, uint32_t Index, uint8_t *Value)
{
    *Value = is_open(Handle) && Index == 0; /* gbpConnected */
    return is_open(Handle);
}

uint8_t GetIntegerParameter(uint32_t Handle, uint32_t Index, uint32_t *Value)
{
    *Value = 0;
    if (!is_open(Handle))
        return 0;
    if (Index == 0) /* gipCameraId */
        *Value = cameras[Handle - 1].id;
    else if (Index == 8) /* gipFilters */
        *Value = filter_count();
    return 1;
}

uint8_t GetStringParameter(uint32_t Handle, uint32_t Index, int32_t String_HIGH, char *String)
{
    if (String_HIGH >= 0)
        String[0] = 0;
    return is_open(Handle);
}

uint8_t GetValue(uint32_t Handle, uint32_t Index, float *Value)
{
    *Value = (is_open(Handle) && Index == 0) ? cameras[Handle - 1].temperature : 0; /* gvChipTemperature */
    return is_open(Handle);
}

void ClearSensor(uint32_t Handle)
{
}

void Open(uint32_t Handle)
{
}

void Close(uint32_t Handle)
{
}

void BeginExposure(uint32_t Handle, uint8_t UseShutter)
{
}

void EndExposure(uint32_t Handle, uint8_t UseShutter, uint8_t AbortData)
{
}

/* BufferLen is taken as bytes, so the buffer is never overrun. */
uint8_t ReadImage(uint32_t Handle, uint32_t BufferLen, uint16_t *BufferAdr)
{
    if (!is_open(Handle))
        return 0;
    memset(BufferAdr, 0, BufferLen);
    return 1;
}

uint8_t GetImage(uint32_t Handle, int32_t x, int32_t y, int32_t w, int32_t d, uint32_t BufferLen, uint16_t *BufferAdr)
{
    return ReadImage(Handle, BufferLen, BufferAdr);
}

uint8_t StartExposure(uint32_t Handle, double ExpTime, uint8_t UseShutter, int32_t x, int32_t y, int32_t w, int32_t d)
{
    return is_open(Handle);
}

uint8_t GetImageExposure(uint32_t Handle, double ExpTime, uint8_t UseShutter, int32_t x, int32_t y, int32_t w, int32_t d, uint32_t BufferLen, uint16_t *BufferAdr)
{
    return ReadImage(Handle, BufferLen, BufferAdr);
}

uint8_t EnumerateFilters2(uint32_t Handle, uint32_t Index, int32_t String_HIGH, char *String, uint32_t *Color, int32_t *Offest)
{
    *Color = 0;
    *Offest = 0;
    return is_open(Handle) && filter_slot(Index, String_HIGH, String, Offest);
}

/* The simulated camera has no read modes (gipReadModes is 0). */
uint8_t EnumerateReadModes(uint32_t Handle, int32_t Index, int32_t String_HIGH, char *String)
{
    return 0;
}

uint8_t SetReadMode(uint32_t Handle, int32_t Mode)
{
    return is_open(Handle);
}

uint8_t SetBinning(uint32_t Handle, uint32_t x, uint32_t y)
{
    return is_open(Handle);
}

uint8_t SetFilter(uint32_t Handle, uint32_t Index)
{
    if (!is_open(Handle) || Index >= filter_count())
        return 0;
    cameras[Handle - 1].filter = Index;
    fprintf(stderr, "gxeth: camera %u filter %u\n", cameras[Handle - 1].id, Index);
    return 1;
}

void SetTemperature(uint32_t Handle, float Temperature)
{
    if (is_open(Handle))
        cameras[Handle - 1].temperature = Temperature;
}

void SetGain(uint32_t Handle, uint32_t gain)
{
}

void SetTemperatureRamp(uint32_t Handle, float TemperatureRamp)
{
}

uint8_t SetWindowHeating(uint32_t Handle, uint8_t On)
{
    return is_open(Handle);
}

uint8_t SetPreflash(uint32_t Handle, double PreflashTime, uint32_t ClearNum)
{
    return is_open(Handle);
}

uint8_t SetFan(uint32_t Handle, uint8_t On)
{
    return is_open(Handle);
}

uint8_t MoveTelescope(uint32_t Handle, int16_t RADurationMs, int16_t DecDurationMs)
{
    return is_open(Handle);
}

uint8_t MoveInProgress(uint32_t Handle, uint8_t *Moving)
{
    *Moving = 0;
    return is_open(Handle);
}

void Configure(uint32_t Handle, void *h)
{
}

/* An exposure of the simulated camera is ready at once. */
uint8_t ImageReady(uint32_t Handle, uint8_t *Ready)
{
    *Ready = is_open(Handle);
    return is_open(Handle);
}

uint8_t GetImageTimeStamp(uint32_t Handle, int32_t *Year, int32_t *Month, int32_t *Day, int32_t *Hour, int32_t *Minute, double *Second)
{
    *Year = *Month = *Day = *Hour = *Minute = 0;
    *Second = 0;
    return is_open(Handle);
}
