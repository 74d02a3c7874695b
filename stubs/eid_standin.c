/*
 * Stand-in for the camera SDK's native library and its cameras, which cannot be had here.
 * stubs/Standin.targets builds it into the file that .NET probes on Linux for the DllImport name
 * of src/EidCamera.cs. It serves two simulated cameras, one GigE and one USB: their features,
 * configuration files, feature description and grabbed frames, with the barcodes listed in the
 * file that EID_STANDIN_SCENE names. The GigE addresses are data: nothing is sent on a network.
 * Names and layouts follow the declarations of src/EidCamera.cs (64-bit).
 */
#include <arpa/inet.h>
#include <errno.h>
#include <pthread.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

enum {
    eidErrorOK = 0, eidErrorInvalidParameter = 3, eidErrorNotConnected = 4, eidErrorNotFound = 5,
    eidErrorNotImplemented = 7, eidErrorRepeatOperation = 8, eidErrorWriteDataFail = 11,
    eidErrorDeserializeFail = 17, eidErrorOpenFileFail = 18, eidErrorWriteFileFail = 19,
    eidErrorInvalidHandle = 20, eidErrorInsufficientBuffer = 21
};

enum EidInterfaceType { eidInterfaceTypeGige = 1, eidInterfaceTypeUsb = 2 };
enum EidDeviceType { eidDeviceTypeGige = 1, eidDeviceTypeUSB = 2 };
enum EidDeviceDataType { eidDeviceDataTypeID, eidDeviceDataTypeSN, eidDeviceDataTypeIP, eidDeviceDataTypeMAC };
enum EidFeatureType {
    eidFeatureTypeUnknown, eidFeatureTypeInt, eidFeatureTypeFloat, eidFeatureTypeEnum,
    eidFeatureTypeBool, eidFeatureTypeString, eidFeatureTypeCommand, eidFeatureTypeGroup
};
enum EidPixelFormat { eidPixelMono8 = 0x01080001, eidPixelRGB8 = 0x02180014 };
enum EidConnectionState { eidConnStateOffline = 0, eidConnStateOnline = 1 };
enum EidBarcodeType {
    eidCodeTypeUnknown = -1, eidCodeTypeEAN8, eidCodeTypeEAN13, eidCodeTypeCode39, eidCodeTypeCode93,
    eidCodeTypeCode128, eidCodeTypeUPCA, eidCodeTypeUPCE, eidCodeTypeITF25, eidCodeTypeCODABAR,
    eidCodeTypeCODE128A, eidCodeTypeCODE128B, eidCodeTypeCODE128C,
    eidCodeTypeQR = 100, eidCodeTypeDM, eidCodeTypePDF417, eidCodeTypeVERICODE
};
enum EidReadState { eidReadStateComplete = 2, eidReadStateNoRead = 3 };

typedef struct {
    char macAddress[64];
    char ipAddress[64];
    char subnetMask[64];
    char defaultGateWay[64];
    uint8_t isIpValid;
    uint8_t chReserved[3 * 256 - 1];
} EidGigeDeviceInfo;

typedef struct {
    int deviceType;
    int interfaceType;
    char deviceID[64];
    char cameraName[64];
    char serialNumber[64];
    char vendorName[64];
    char modelName[64];
    char manufactureInfo[64];
    char deviceVersion[64];
    char interfaceName[128];
    uint8_t reserved[440];
    union SPECIAL_INFO { uint8_t gigeDeviceInfo[1024]; EidGigeDeviceInfo gige; } stSpecialInfo;
} EidDeviceInfo;

typedef struct {
    uint32_t num;
    EidDeviceInfo *infos;
    uint8_t reserved[16 * 4];
} EidDeviceList;

typedef struct {
    int64_t current, min, max, inc;
    uint8_t reserved[64];
} EidIntFeatureInfo;

typedef struct {
    double current, min, max;
    char unit[32];
    uint8_t reserved[72];
} EidFloatFeatureInfo;

typedef struct {
    uint32_t maxLen;
    char value[128 * 2];
    uint8_t reserved[64];
} EidStringFeatureInfo;

typedef struct {
    uint32_t num;
    char **names;
    uint8_t reserved[64];
} EidErrorList;

typedef struct {
    uint64_t value;
    char name[64];
} EidEnumFeatureEntry;

typedef struct {
    int num;
    EidEnumFeatureEntry entryList[64];
} EidEnumFeatureEntryList;

typedef struct {
    int x, y;
} EidPoint;

typedef struct {
    int type;
    float ppm;
    EidPoint position[4];
    char *data;
    char *typeName;
    uint8_t reserved[256];
} EidCodeInfo;

typedef struct {
    uint64_t id, timestamp;
    uint32_t width, height;
    int format, readState;
    uint32_t codeNum, imageDataLen;
    uint8_t *imageData;
    EidCodeInfo *codeList;
    uint8_t isJpeg;
    uint8_t reserved[255];
} EidFrameInfo;

typedef struct {
    int state;
    uint8_t reserved[64];
} EidConnectionInfo;

_Static_assert(sizeof(EidDeviceInfo) == 2048 && offsetof(EidDeviceInfo, stSpecialInfo) == 1024, "EidDeviceInfo");
_Static_assert(sizeof(EidGigeDeviceInfo) == 1024 && sizeof(EidDeviceList) == 80, "EidDeviceList");
_Static_assert(sizeof(EidFrameInfo) == 312 && offsetof(EidFrameInfo, isJpeg) == 56, "EidFrameInfo");
_Static_assert(sizeof(EidCodeInfo) == 312 && sizeof(EidConnectionInfo) == 68, "EidCodeInfo");

typedef void (*EidFrameCallback)(EidFrameInfo *frameInfo, void *userData);
typedef void (*EidConnectionCallback)(EidConnectionInfo *connectionInfo, void *userData);
typedef void (*EidFeatureUpdateCallback)(const char *name, void *userData);
typedef void (*EidEnumFeatureChildrenCallback)(const char *name, void *userData);

/* The feature tree that every camera has; the values are each camera's own. */
enum {
    fRoot, fDeviceControl, fDeviceModelName, fDeviceUserID, fImageFormatControl, fWidth, fHeight,
    fPixelFormat, fReverseX, fAcquisitionControl, fExposureTime, fTriggerMode, fTriggerSoftware, FEATURE_NUM
};

typedef struct {
    const char *name;
    int type;
    int64_t min, max, inc;  /* an integer's range; max is a string's longest length */
    double fmin, fmax;
    const char *unit;
    const EidEnumFeatureEntry *entries;
    int entryNum;
    const char *children[4];
} Feature;

static const EidEnumFeatureEntry pixelFormats[] = {{eidPixelMono8, "Mono8"}, {eidPixelRGB8, "RGB8"}};
static const EidEnumFeatureEntry triggerModes[] = {{0, "Off"}, {1, "On"}};

static const Feature features[FEATURE_NUM] = {
    [fRoot] = {"Root", eidFeatureTypeGroup, .children = {"DeviceControl", "ImageFormatControl", "AcquisitionControl"}},
    [fDeviceControl] = {"DeviceControl", eidFeatureTypeGroup, .children = {"DeviceModelName", "DeviceUserID"}},
    [fDeviceModelName] = {"DeviceModelName", eidFeatureTypeString, .max = 63},
    [fDeviceUserID] = {"DeviceUserID", eidFeatureTypeString, .max = 16},
    [fImageFormatControl] = {"ImageFormatControl", eidFeatureTypeGroup, .children = {"Width", "Height", "PixelFormat", "ReverseX"}},
    [fWidth] = {"Width", eidFeatureTypeInt, 64, 1280, 8},
    [fHeight] = {"Height", eidFeatureTypeInt, 64, 1024, 8},
    [fPixelFormat] = {"PixelFormat", eidFeatureTypeEnum, .entries = pixelFormats, .entryNum = 2},
    [fReverseX] = {"ReverseX", eidFeatureTypeBool},
    [fAcquisitionControl] = {"AcquisitionControl", eidFeatureTypeGroup, .children = {"ExposureTime", "TriggerMode", "TriggerSoftware"}},
    [fExposureTime] = {"ExposureTime", eidFeatureTypeFloat, .fmin = 10, .fmax = 100000, .unit = "us"},
    [fTriggerMode] = {"TriggerMode", eidFeatureTypeEnum, .entries = triggerModes, .entryNum = 2},
    [fTriggerSoftware] = {"TriggerSoftware", eidFeatureTypeCommand},
};

typedef struct {
    int64_t i;  /* integers, bools and enums */
    double f;
    char s[64];
} Value;

typedef struct Frame {
    EidFrameInfo info;
    struct Frame *next;
} Frame;

typedef struct {
    EidDeviceInfo info;
    int open;
    Value val[FEATURE_NUM];
    EidConnectionCallback connCb;
    void *connData;
    EidFeatureUpdateCallback featCb;
    void *featData;
    EidFrameCallback frameCb;
    void *frameData;
    char **errorNames;
    uint32_t errorNum;
    int grabbing, bufferCount, triggers;
    uint64_t frameId;
    pthread_t thread;
    Frame *queue;  /* oldest first */
} Camera;

typedef struct Handle {
    Camera *cam;
    struct Handle *next;
} Handle;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t cond = PTHREAD_COND_INITIALIZER;
static Camera cameras[2];
static EidDeviceInfo listed[2];
static Handle *handles;
static Frame *held;  /* frames handed to the caller */

static void describe(Camera *c, int type, const char *sn, const char *model, const char *interfaceName)
{
    EidDeviceInfo *d = &c->info;
    d->deviceType = d->interfaceType = type;
    snprintf(d->deviceID, sizeof d->deviceID, "%s", sn);
    snprintf(d->cameraName, sizeof d->cameraName, "Stand-in %s", model);
    snprintf(d->serialNumber, sizeof d->serialNumber, "%s", sn);
    snprintf(d->vendorName, sizeof d->vendorName, "Stand-in Vision");
    snprintf(d->modelName, sizeof d->modelName, "%s", model);
    snprintf(d->manufactureInfo, sizeof d->manufactureInfo, "simulated");
    snprintf(d->deviceVersion, sizeof d->deviceVersion, "%s 1.0", model);
    snprintf(d->interfaceName, sizeof d->interfaceName, "%s", interfaceName);
    snprintf(c->val[fDeviceModelName].s, sizeof c->val[fDeviceModelName].s, "%s", model);
    c->val[fWidth].i = 640;
    c->val[fHeight].i = 480;
    c->val[fPixelFormat].i = eidPixelMono8;
    c->val[fExposureTime].f = 5000;
}

__attribute__((constructor)) static void init(void)
{
    EidGigeDeviceInfo *g = &cameras[0].info.stSpecialInfo.gige;
    describe(&cameras[0], eidInterfaceTypeGige, "SG1000001", "SG-100", "stand-in GigE port");
    snprintf(g->macAddress, sizeof g->macAddress, "02:00:5e:00:00:01");
    snprintf(g->ipAddress, sizeof g->ipAddress, "192.0.2.10");
    snprintf(g->subnetMask, sizeof g->subnetMask, "255.255.255.0");
    snprintf(g->defaultGateWay, sizeof g->defaultGateWay, "192.0.2.1");
    g->isIpValid = 1;
    snprintf(cameras[0].info.deviceID, sizeof cameras[0].info.deviceID, "%s", g->macAddress);
    describe(&cameras[1], eidInterfaceTypeUsb, "SU2000002", "SU-200", "stand-in USB port");
}

/* The camera behind a live handle, or NULL; called with the lock held. */
static Camera *find_camera(void *h)
{
    for (Handle *p = handles; p; p = p->next)
        if (p == h)
            return p->cam;
    return NULL;
}

/* Takes frame f out of the list that *list starts, and says whether it was there. */
static int unlink_frame(Frame **list, Frame *f)
{
    for (; *list; list = &(*list)->next)
        if (*list == f) {
            *list = f->next;
            return 1;
        }
    return 0;
}

static void free_frame(Frame *f)
{
    for (uint32_t i = 0; i < f->info.codeNum; i++) {
        free(f->info.codeList[i].data);
        free(f->info.codeList[i].typeName);
    }
    free(f->info.codeList);
    free(f->info.imageData);
    free(f);
}

static void drop_frames(Camera *c)
{
    while (c->queue) {
        Frame *f = c->queue;
        c->queue = f->next;
        free_frame(f);
    }
}

static struct timespec after(uint32_t ms)
{
    struct timespec t;
    clock_gettime(CLOCK_REALTIME, &t);
    t.tv_sec += ms / 1000;
    t.tv_nsec += (long)(ms % 1000) * 1000000;
    if (t.tv_nsec >= 1000000000) {
        t.tv_sec++;
        t.tv_nsec -= 1000000000;
    }
    return t;
}

static uint64_t now_ns(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return (uint64_t)t.tv_sec * 1000000000u + (uint64_t)t.tv_nsec;
}

/* Stops the grabbing thread and drops the frames waiting; called with the lock held. */
static void stop_grabbing(Camera *c)
{
    if (!c->grabbing)
        return;
    c->grabbing = 0;
    pthread_cond_broadcast(&cond);
    pthread_mutex_unlock(&lock);
    pthread_join(c->thread, NULL);
    pthread_mutex_lock(&lock);
    drop_frames(c);
}

static void notify_connection(EidConnectionCallback cb, void *userData, int state)
{
    EidConnectionInfo info = {.state = state};
    if (cb)
        cb(&info, userData);
}

const char *eidGetVersion(void)
{
    return "1.0.0 (stand-in)";
}

int eidEnumDevices(EidDeviceList *deviceList, uint32_t type)
{
    pthread_mutex_lock(&lock);
    deviceList->num = 0;
    for (int i = 0; i < 2; i++)
        if (type & (uint32_t)cameras[i].info.interfaceType)
            listed[deviceList->num++] = cameras[i].info;
    deviceList->infos = listed;
    pthread_mutex_unlock(&lock);
    return eidErrorOK;
}

void *eidCreateDevice(const char *data, int type)
{
    Handle *h = NULL;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < 2 && !h; i++) {
        EidDeviceInfo *d = &cameras[i].info;
        const char *key = type == eidDeviceDataTypeID ? d->deviceID
                        : type == eidDeviceDataTypeSN ? d->serialNumber
                        : type == eidDeviceDataTypeIP ? d->stSpecialInfo.gige.ipAddress
                        : type == eidDeviceDataTypeMAC ? d->stSpecialInfo.gige.macAddress : "";
        if (*key && !strcmp(key, data)) {
            h = malloc(sizeof *h);
            h->cam = &cameras[i];
            h->next = handles;
            handles = h;
        }
    }
    pthread_mutex_unlock(&lock);
    return h;
}

/* Frees a camera handle, closing its camera, or a frame that the caller holds; ignores anything else. */
void eidReleaseHandle(void *handle)
{
    pthread_mutex_lock(&lock);
    Camera *c = find_camera(handle);
    if (c) {
        for (Handle **p = &handles; *p; p = &(*p)->next)
            if (*p == handle) {
                *p = (*p)->next;
                break;
            }
        free(handle);
        stop_grabbing(c);
        EidConnectionCallback cb = c->open ? c->connCb : NULL;
        void *userData = c->connData;
        c->open = 0;
        c->connCb = NULL;
        c->featCb = NULL;
        c->frameCb = NULL;
        pthread_mutex_unlock(&lock);
        notify_connection(cb, userData, eidConnStateOffline);
        return;
    }
    if (unlink_frame(&held, handle))
        free_frame(handle);
    pthread_mutex_unlock(&lock);
}

int eidGetDeviceInfo(void *camera, EidDeviceInfo *info)
{
    pthread_mutex_lock(&lock);
    Camera *c = find_camera(camera);
    if (c)
        *info = c->info;
    pthread_mutex_unlock(&lock);
    return c ? eidErrorOK : eidErrorInvalidHandle;
}

int eidOpenDevice(void *camera)
{
    pthread_mutex_lock(&lock);
    Camera *c = find_camera(camera);
    int rc = !c ? eidErrorInvalidHandle : c->open ? eidErrorRepeatOperation : eidErrorOK;
    EidConnectionCallback cb = rc ? NULL : c->connCb;
    void *userData = c ? c->connData : NULL;
    if (!rc)
        c->open = 1;
    pthread_mutex_unlock(&lock);
    notify_connection(cb, userData, eidConnStateOnline);
    return rc;
}

int eidCloseDevice(void *camera)
{
    pthread_mutex_lock(&lock);
    Camera *c = find_camera(camera);
    int rc = !c ? eidErrorInvalidHandle : !c->open ? eidErrorNotConnected : eidErrorOK;
    EidConnectionCallback cb = rc ? NULL : c->connCb;
    void *userData = c ? c->connData : NULL;
    if (!rc) {
        stop_grabbing(c);
        c->open = 0;
    }
    pthread_mutex_unlock(&lock);
    notify_connection(cb, userData, eidConnStateOffline);
    return rc;
}

int eidIsDeviceOpen(void *camera)
{
    pthread_mutex_lock(&lock);
    Camera *c = find_camera(camera);
    int open = c && c->open;
    pthread_mutex_unlock(&lock);
    return open;
}

int eidForceIpAddress(void *camera, const char *ipAddr, const char *subnetMask, const char *gateway)
{
    struct in_addr a;
    pthread_mutex_lock(&lock);
    Camera *c = find_camera(camera);
    int rc = !c ? eidErrorInvalidHandle
           : c->info.interfaceType != eidInterfaceTypeGige ? eidErrorNotImplemented
           : inet_pton(AF_INET, ipAddr, &a) == 1 && inet_pton(AF_INET, subnetMask, &a) == 1
             && inet_pton(AF_INET, gateway, &a) == 1 ? eidErrorOK : eidErrorInvalidParameter;
    if (!rc) {
        EidGigeDeviceInfo *g = &c->info.stSpecialInfo.gige;
        snprintf(g->ipAddress, sizeof g->ipAddress, "%s", ipAddr);
        snprintf(g->subnetMask, sizeof g->subnetMask, "%s", subnetMask);
        snprintf(g->defaultGateWay, sizeof g->defaultGateWay, "%s", gateway);
        g->isIpValid = 1;
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

/* Features */

static int find_feature(const char *name)
{
    for (int f = 0; f < FEATURE_NUM; f++)
        if (!strcmp(features[f].name, name))
            return f;
    return -1;
}

static int available(Camera *c, int f)
{
    return f != fTriggerSoftware || c->val[fTriggerMode].i == 1;
}

static int readable(Camera *c, int f)
{
    return available(c, f) && features[f].type != eidFeatureTypeCommand && features[f].type != eidFeatureTypeGroup;
}

static int writeable(Camera *c, int f)
{
    return available(c, f) && features[f].type != eidFeatureTypeGroup && f != fDeviceModelName
        && !(c->grabbing && (f == fWidth || f == fHeight || f == fPixelFormat));
}

/*
 * Locks the stand-in, then finds the open camera behind handle h and, where name is given, its
 * feature of that name and of the given type (any type for eidFeatureTypeUnknown). The caller
 * unlocks, whatever it returns.
 */
static int enter(void *h, const char *name, int type, Camera **c, int *f)
{
    pthread_mutex_lock(&lock);
    if (!(*c = find_camera(h)))
        return eidErrorInvalidHandle;
    if (!(*c)->open)
        return eidErrorNotConnected;
    if (name && (*f = find_feature(name)) < 0)
        return eidErrorNotFound;
    if (name && type != eidFeatureTypeUnknown && features[*f].type != type)
        return eidErrorInvalidParameter;
    return eidErrorOK;
}

/* Unlocks the stand-in, then tells the camera's update callback of feature f where rc is eidErrorOK. */
static int leave(Camera *c, int f, int rc)
{
    EidFeatureUpdateCallback cb = c && !rc ? c->featCb : NULL;
    void *userData = c ? c->featData : NULL;
    pthread_mutex_unlock(&lock);
    if (cb)
        cb(features[f].name, userData);
    return rc;
}

static int set_int(Camera *c, int f, int64_t v)
{
    const Feature *d = &features[f];
    if (!writeable(c, f))
        return eidErrorWriteDataFail;
    if (v < d->min || v > d->max || (v - d->min) % d->inc)
        return eidErrorInvalidParameter;
    c->val[f].i = v;
    return eidErrorOK;
}

static int set_float(Camera *c, int f, double v)
{
    if (!writeable(c, f))
        return eidErrorWriteDataFail;
    if (!(v >= features[f].fmin && v <= features[f].fmax))
        return eidErrorInvalidParameter;
    c->val[f].f = v;
    return eidErrorOK;
}

static int set_bool(Camera *c, int f, int v)
{
    if (!writeable(c, f))
        return eidErrorWriteDataFail;
    c->val[f].i = v != 0;
    return eidErrorOK;
}

static int set_string(Camera *c, int f, const char *v)
{
    if (!writeable(c, f))
        return eidErrorWriteDataFail;
    if (strlen(v) > (size_t)features[f].max)
        return eidErrorInvalidParameter;
    strcpy(c->val[f].s, v);
    return eidErrorOK;
}

static int set_enum(Camera *c, int f, uint64_t v)
{
    if (!writeable(c, f))
        return eidErrorWriteDataFail;
    for (int k = 0; k < features[f].entryNum; k++)
        if (features[f].entries[k].value == v) {
            c->val[f].i = (int64_t)v;
            return eidErrorOK;
        }
    return eidErrorInvalidParameter;
}

static int set_symbol(Camera *c, int f, const char *v)
{
    for (int k = 0; k < features[f].entryNum; k++)
        if (!strcmp(features[f].entries[k].name, v))
            return set_enum(c, f, features[f].entries[k].value);
    return writeable(c, f) ? eidErrorInvalidParameter : eidErrorWriteDataFail;
}

static const char *symbol(Camera *c, int f)
{
    for (int k = 0; k < features[f].entryNum; k++)
        if (features[f].entries[k].value == (uint64_t)c->val[f].i)
            return features[f].entries[k].name;
    return "";
}

int eidGetFeatureType(void *camera, const char *name)
{
    Camera *c;
    int f;
    int rc = enter(camera, name, eidFeatureTypeUnknown, &c, &f);
    pthread_mutex_unlock(&lock);
    return rc ? eidFeatureTypeUnknown : features[f].type;
}

int eidIsFeatureValid(void *camera, const char *name)
{
    Camera *c;
    int f;
    int ok = !enter(camera, name, eidFeatureTypeUnknown, &c, &f);
    pthread_mutex_unlock(&lock);
    return ok;
}

int eidIsFeatureAvailable(void *camera, const char *name)
{
    Camera *c;
    int f;
    int ok = !enter(camera, name, eidFeatureTypeUnknown, &c, &f) && available(c, f);
    pthread_mutex_unlock(&lock);
    return ok;
}

int eidIsFeatureReadable(void *camera, const char *name)
{
    Camera *c;
    int f;
    int ok = !enter(camera, name, eidFeatureTypeUnknown, &c, &f) && readable(c, f);
    pthread_mutex_unlock(&lock);
    return ok;
}

int eidIsFeatureWriteable(void *camera, const char *name)
{
    Camera *c;
    int f;
    int ok = !enter(camera, name, eidFeatureTypeUnknown, &c, &f) && writeable(c, f);
    pthread_mutex_unlock(&lock);
    return ok;
}

int eidGetIntFeatureValue(void *camera, const char *name, int64_t *value)
{
    Camera *c;
    int f;
    int rc = enter(camera, name, eidFeatureTypeInt, &c, &f);
    if (!rc)
        *value = c->val[f].i;
    pthread_mutex_unlock(&lock);
    return rc;
}

int eidSetIntFeatureValue(void *camera, const char *name, int64_t value)
{
    Camera *c;
    int f;
    int rc = enter(camera, name, eidFeatureTypeInt, &c, &f);
    return leave(c, f, rc ? rc : set_int(c, f, value));
}

int eidGetIntFeatureInfo(void *camera, const char *name, EidIntFeatureInfo *info)
{
    Camera *c;
    int f;
    int rc = enter(camera, name, eidFeatureTypeInt, &c, &f);
    if (!rc) {
        info->current = c->val[f].i;
        info->min = features[f].min;
        info->max = features[f].max;
        info->inc = features[f].inc;
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

int eidGetFloatFeatureValue(void *camera, const char *name, double *value)
{
    Camera *c;
    int f;
    int rc = enter(camera, name, eidFeatureTypeFloat, &c, &f);
    if (!rc)
        *value = c->val[f].f;
    pthread_mutex_unlock(&lock);
    return rc;
}

int eidSetFloatFeatureValue(void *camera, const char *name, double value)
{
    Camera *c;
    int f;
    int rc = enter(camera, name, eidFeatureTypeFloat, &c, &f);
    return leave(c, f, rc ? rc : set_float(c, f, value));
}

int eidGetFloatFeatureInfo(void *camera, const char *name, EidFloatFeatureInfo *info)
{
    Camera *c;
    int f;
    int rc = enter(camera, name, eidFeatureTypeFloat, &c, &f);
    if (!rc) {
        info->current = c->val[f].f;
        info->min = features[f].fmin;
        info->max = features[f].fmax;
        snprintf(info->unit, sizeof info->unit, "%s", features[f].unit);
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

int eidGetBoolFeatureValue(void *camera, const char *name, int *value)
{
    Camera *c;
    int f;
    int rc = enter(camera, name, eidFeatureTypeBool, &c, &f);
    if (!rc)
        *value = (int)c->val[f].i;
    pthread_mutex_unlock(&lock);
    return rc;
}

int eidSetBoolFeatureValue(void *camera, const char *name, int value)
{
    Camera *c;
    int f;
    int rc = enter(camera, name, eidFeatureTypeBool, &c, &f);
    return leave(c, f, rc ? rc : set_bool(c, f, value));
}

/* Copies text and its NUL into a buffer of size bytes, or says how many bytes it needs. */
static int copy_out(const char *text, char *value, uint32_t *size)
{
    uint32_t need = (uint32_t)strlen(text) + 1;
    if (*size < need) {
        *size = need;
        return eidErrorInsufficientBuffer;
    }
    memcpy(value, text, need);
    return eidErrorOK;
}

int eidGetStringFeatureValue(void *camera, const char *name, char *value, uint32_t *size)
{
    Camera *c;
    int f;
    int rc = enter(camera, name, eidFeatureTypeString, &c, &f);
    if (!rc)
        rc = copy_out(c->val[f].s, value, size);
    pthread_mutex_unlock(&lock);
    return rc;
}

int eidSetStringFeatureValue(void *camera, const char *name, const char *value)
{
    Camera *c;
    int f;
    int rc = enter(camera, name, eidFeatureTypeString, &c, &f);
    return leave(c, f, rc ? rc : set_string(c, f, value));
}

int eidGetStringFeatureInfo(void *camera, const char *name, EidStringFeatureInfo *info)
{
    Camera *c;
    int f;
    int rc = enter(camera, name, eidFeatureTypeString, &c, &f);
    if (!rc) {
        info->maxLen = (uint32_t)features[f].max;
        snprintf(info->value, sizeof info->value, "%s", c->val[f].s);
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

int eidGetEnumFeatureValue(void *camera, const char *name, uint64_t *value)
{
    Camera *c;
    int f;
    int rc = enter(camera, name, eidFeatureTypeEnum, &c, &f);
    if (!rc)
        *value = (uint64_t)c->val[f].i;
    pthread_mutex_unlock(&lock);
    return rc;
}

int eidSetEnumFeatureValue(void *camera, const char *name, uint64_t value)
{
    Camera *c;
    int f;
    int rc = enter(camera, name, eidFeatureTypeEnum, &c, &f);
    return leave(c, f, rc ? rc : set_enum(c, f, value));
}

int eidGetEnumFeatureSymbol(void *camera, const char *name, char *value, uint32_t size)
{
    Camera *c;
    int f;
    int rc = enter(camera, name, eidFeatureTypeEnum, &c, &f);
    if (!rc)
        rc = copy_out(symbol(c, f), value, &size);
    pthread_mutex_unlock(&lock);
    return rc;
}

int eidSetEnumFeatureSymbol(void *camera, const char *name, const char *value)
{
    Camera *c;
    int f;
    int rc = enter(camera, name, eidFeatureTypeEnum, &c, &f);
    return leave(c, f, rc ? rc : set_symbol(c, f, value));
}

int eidGetEnumFeatureEntryList(void *camera, const char *name, EidEnumFeatureEntryList *entryList)
{
    Camera *c;
    int f;
    int rc = enter(camera, name, eidFeatureTypeEnum, &c, &f);
    if (!rc) {
        entryList->num = features[f].entryNum;
        memcpy(entryList->entryList, features[f].entries, sizeof(EidEnumFeatureEntry) * (size_t)entryList->num);
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

int eidExecCommandFeature(void *camera, const char *name)
{
    Camera *c;
    int f;
    int rc = enter(camera, name, eidFeatureTypeCommand, &c, &f);
    if (!rc && !available(c, f))
        rc = eidErrorWriteDataFail;
    if (!rc && f == fTriggerSoftware && c->grabbing) {
        c->triggers++;
        pthread_cond_broadcast(&cond);
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

int eidEnumFeatureChildren(void *camera, const char *name, EidEnumFeatureChildrenCallback fn, void *userData)
{
    Camera *c;
    int f;
    int rc = enter(camera, name, eidFeatureTypeGroup, &c, &f);
    pthread_mutex_unlock(&lock);
    for (int i = 0; !rc && i < 4 && features[f].children[i]; i++)
        fn(features[f].children[i], userData);
    return rc;
}

/* Configuration and feature description */

int eidSaveDeviceConfig(void *camera, const char *path)
{
    Camera *c;
    int f;
    int rc = enter(camera, NULL, eidFeatureTypeUnknown, &c, &f);
    FILE *out = rc ? NULL : fopen(path, "w");
    if (!rc && !out)
        rc = eidErrorWriteFileFail;
    for (f = 0; out && f < FEATURE_NUM; f++) {
        if (!readable(c, f) || !writeable(c, f))
            continue;
        Value *v = &c->val[f];
        switch (features[f].type) {
        case eidFeatureTypeInt: fprintf(out, "%s=%lld\n", features[f].name, (long long)v->i); break;
        case eidFeatureTypeFloat: fprintf(out, "%s=%.17g\n", features[f].name, v->f); break;
        case eidFeatureTypeBool: fprintf(out, "%s=%s\n", features[f].name, v->i ? "true" : "false"); break;
        case eidFeatureTypeString: fprintf(out, "%s=%s\n", features[f].name, v->s); break;
        case eidFeatureTypeEnum: fprintf(out, "%s=%s\n", features[f].name, symbol(c, f)); break;
        }
    }
    if (out && fclose(out))
        rc = eidErrorWriteFileFail;
    pthread_mutex_unlock(&lock);
    return rc;
}

/* Applies one saved value, written as eidSaveDeviceConfig writes it, to feature f. */
static int apply(Camera *c, int f, const char *text)
{
    char *end;
    switch (features[f].type) {
    case eidFeatureTypeInt: {
        long long v = strtoll(text, &end, 10);
        return *text && !*end ? set_int(c, f, v) : eidErrorInvalidParameter;
    }
    case eidFeatureTypeFloat: {
        double v = strtod(text, &end);
        return *text && !*end ? set_float(c, f, v) : eidErrorInvalidParameter;
    }
    case eidFeatureTypeBool:
        return !strcmp(text, "true") || !strcmp(text, "false") ? set_bool(c, f, !strcmp(text, "true")) : eidErrorInvalidParameter;
    case eidFeatureTypeString: return set_string(c, f, text);
    case eidFeatureTypeEnum: return set_symbol(c, f, text);
    default: return eidErrorWriteDataFail;
    }
}

int eidLoadDeviceConfig(void *camera, const char *path, EidErrorList *errorList)
{
    Camera *c;
    int f;
    int rc = enter(camera, NULL, eidFeatureTypeUnknown, &c, &f);
    FILE *in = rc ? NULL : fopen(path, "r");
    if (!rc && !in)
        rc = eidErrorOpenFileFail;
    if (rc) {
        pthread_mutex_unlock(&lock);
        return rc;
    }
    for (uint32_t i = 0; i < c->errorNum; i++)
        free(c->errorNames[i]);
    free(c->errorNames);
    c->errorNames = NULL;
    c->errorNum = 0;
    int *changed = NULL, changedNum = 0;
    char line[512];
    while (fgets(line, sizeof line, in)) {
        line[strcspn(line, "\r\n")] = 0;
        if (!*line)
            continue;
        char *value = strchr(line, '=');
        if (value)
            *value++ = 0;
        if (value && (f = find_feature(line)) >= 0 && !apply(c, f, value)) {
            changed = realloc(changed, sizeof *changed * (size_t)(changedNum + 1));
            changed[changedNum++] = f;
        } else {
            c->errorNames = realloc(c->errorNames, sizeof *c->errorNames * (c->errorNum + 1));
            c->errorNames[c->errorNum++] = strdup(line);
        }
    }
    fclose(in);
    errorList->num = c->errorNum;
    errorList->names = c->errorNames;
    rc = c->errorNum ? eidErrorDeserializeFail : eidErrorOK;
    EidFeatureUpdateCallback cb = c->featCb;
    void *userData = c->featData;
    pthread_mutex_unlock(&lock);
    for (int i = 0; cb && i < changedNum; i++)
        cb(features[changed[i]].name, userData);
    free(changed);
    return rc;
}

int eidDownloadGenICamXML(void *camera, const char *path)
{
    static const char *const typeNames[] = {
        "Unknown", "Integer", "Float", "Enumeration", "Boolean", "String", "Command", "Category"
    };
    Camera *c;
    int f;
    int rc = enter(camera, NULL, eidFeatureTypeUnknown, &c, &f);
    pthread_mutex_unlock(&lock);
    if (rc)
        return rc;
    FILE *out = fopen(path, "w");
    if (!out)
        return eidErrorWriteFileFail;
    fprintf(out, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<RegisterDescription>\n");
    for (f = 0; f < FEATURE_NUM; f++) {
        const Feature *d = &features[f];
        fprintf(out, "  <%s Name=\"%s\"%s>\n", typeNames[d->type], d->name, d->children[0] ? "" : "/");
        for (int i = 0; i < 4 && d->children[i]; i++)
            fprintf(out, "    <pFeature>%s</pFeature>\n", d->children[i]);
        if (d->children[0])
            fprintf(out, "  </%s>\n", typeNames[d->type]);
    }
    fprintf(out, "</RegisterDescription>\n");
    return fclose(out) ? eidErrorWriteFileFail : eidErrorOK;
}

/* Acquisition */

static const struct {
    const char *name;
    int type;
} codeTypes[] = {
    {"EAN8", eidCodeTypeEAN8}, {"EAN13", eidCodeTypeEAN13}, {"Code39", eidCodeTypeCode39},
    {"Code93", eidCodeTypeCode93}, {"Code128", eidCodeTypeCode128}, {"UPCA", eidCodeTypeUPCA},
    {"UPCE", eidCodeTypeUPCE}, {"ITF25", eidCodeTypeITF25}, {"CODABAR", eidCodeTypeCODABAR},
    {"CODE128A", eidCodeTypeCODE128A}, {"CODE128B", eidCodeTypeCODE128B}, {"CODE128C", eidCodeTypeCODE128C},
    {"QR", eidCodeTypeQR}, {"DM", eidCodeTypeDM}, {"PDF417", eidCodeTypePDF417}, {"VERICODE", eidCodeTypeVERICODE},
};

/* Reports the codes that the scene file lists, each in a cell of a 4 by 4 grid over the image. */
static void read_scene(EidFrameInfo *info)
{
    const char *path = getenv("EID_STANDIN_SCENE");
    FILE *scene = path ? fopen(path, "r") : NULL;
    char line[1024];
    while (scene && fgets(line, sizeof line, scene)) {
        line[strcspn(line, "\r\n")] = 0;
        if (!*line)
            continue;
        char *data = strchr(line, ' ');
        if (data)
            *data++ = 0;
        info->codeList = realloc(info->codeList, sizeof(EidCodeInfo) * (info->codeNum + 1));
        EidCodeInfo *code = &info->codeList[info->codeNum];
        memset(code, 0, sizeof *code);
        code->type = eidCodeTypeUnknown;
        for (size_t k = 0; k < sizeof codeTypes / sizeof codeTypes[0]; k++)
            if (!strcmp(codeTypes[k].name, line))
                code->type = codeTypes[k].type;
        code->typeName = strdup(line);
        code->data = strdup(data ? data : "");
        int cw = (int)info->width / 4, ch = (int)info->height / 4, side = (cw < ch ? cw : ch) / 2;
        int x = (int)(info->codeNum % 4) * cw + cw / 4, y = (int)(info->codeNum / 4 % 4) * ch + ch / 4;
        code->ppm = (float)side / 21;
        code->position[0] = (EidPoint){x, y};
        code->position[1] = (EidPoint){x + side, y};
        code->position[2] = (EidPoint){x + side, y + side};
        code->position[3] = (EidPoint){x, y + side};
        info->codeNum++;
    }
    if (scene)
        fclose(scene);
    info->readState = info->codeNum ? eidReadStateComplete : eidReadStateNoRead;
}

static Frame *make_frame(uint64_t id, uint32_t width, uint32_t height, int format)
{
    Frame *f = calloc(1, sizeof *f);
    uint32_t bytes = ((uint32_t)format >> 16 & 0xFF) / 8;
    f->info.id = id;
    f->info.timestamp = now_ns();
    f->info.width = width;
    f->info.height = height;
    f->info.format = format;
    f->info.imageDataLen = width * height * bytes;
    f->info.imageData = malloc(f->info.imageDataLen);
    for (uint32_t y = 0; y < height; y++)
        for (uint32_t x = 0; x < width; x++)
            for (uint32_t b = 0; b < bytes; b++)
                f->info.imageData[(y * width + x) * bytes + b] = (uint8_t)(x * (b + 1) + y + id);
    read_scene(&f->info);
    return f;
}

/* The grabbing thread: a frame every FRAME_MS while TriggerMode is Off, one a TriggerSoftware while it is On. */
#define FRAME_MS 30

static void *grab(void *arg)
{
    Camera *c = arg;
    uint64_t due = 0;
    pthread_mutex_lock(&lock);
    while (c->grabbing) {
        int triggered = c->val[fTriggerMode].i == 1;
        if (triggered ? !c->triggers : now_ns() < due) {
            struct timespec t = after(5);
            pthread_cond_timedwait(&cond, &lock, &t);
            continue;
        }
        if (triggered)
            c->triggers--;
        else
            due = now_ns() + FRAME_MS * 1000000u;
        uint64_t id = ++c->frameId;
        uint32_t width = (uint32_t)c->val[fWidth].i, height = (uint32_t)c->val[fHeight].i;
        int format = (int)c->val[fPixelFormat].i;
        EidFrameCallback cb = c->frameCb;
        void *userData = c->frameData;
        pthread_mutex_unlock(&lock);
        Frame *f = make_frame(id, width, height, format);
        if (cb)
            cb(&f->info, userData);
        pthread_mutex_lock(&lock);
        Frame **tail = &c->queue;
        int waiting = 0;
        for (; *tail; tail = &(*tail)->next)
            waiting++;
        *tail = f;
        if (waiting >= c->bufferCount) {
            Frame *oldest = c->queue;
            c->queue = oldest->next;
            free_frame(oldest);
        }
        pthread_cond_broadcast(&cond);
    }
    pthread_mutex_unlock(&lock);
    return NULL;
}

int eidStartGrabbing(void *camera, int bufferCount)
{
    Camera *c;
    int f;
    int rc = enter(camera, NULL, eidFeatureTypeUnknown, &c, &f);
    if (!rc && bufferCount < 1)
        rc = eidErrorInvalidParameter;
    if (!rc && c->grabbing)
        rc = eidErrorRepeatOperation;
    if (!rc) {
        c->grabbing = 1;
        c->bufferCount = bufferCount;
        c->triggers = 0;
        pthread_create(&c->thread, NULL, grab, c);
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

int eidStopGrabbing(void *camera)
{
    Camera *c;
    int f;
    int rc = enter(camera, NULL, eidFeatureTypeUnknown, &c, &f);
    if (!rc)
        stop_grabbing(c);
    pthread_mutex_unlock(&lock);
    return rc;
}

int eidIsGrabbing(void *camera)
{
    pthread_mutex_lock(&lock);
    Camera *c = find_camera(camera);
    int grabbing = c && c->grabbing;
    pthread_mutex_unlock(&lock);
    return grabbing;
}

int eidClearFrameBuffer(void *camera)
{
    Camera *c;
    int f;
    int rc = enter(camera, NULL, eidFeatureTypeUnknown, &c, &f);
    if (!rc)
        drop_frames(c);
    pthread_mutex_unlock(&lock);
    return rc;
}

void *eidGetFrame(void *camera, uint32_t timeout)
{
    struct timespec t = after(timeout);
    Frame *f = NULL;
    pthread_mutex_lock(&lock);
    Camera *c = find_camera(camera);
    while (c && !c->queue && pthread_cond_timedwait(&cond, &lock, &t) != ETIMEDOUT)
        ;
    if (c && c->queue) {
        f = c->queue;
        c->queue = f->next;
        f->next = held;
        held = f;
    }
    pthread_mutex_unlock(&lock);
    return f;
}

/* The frame that the caller holds at address frame, or NULL; called with the lock held. */
static Frame *find_held(void *frame)
{
    for (Frame *f = held; f; f = f->next)
        if (f == frame)
            return f;
    return NULL;
}

int eidIsFrameValid(void *frame)
{
    pthread_mutex_lock(&lock);
    int valid = find_held(frame) != NULL;
    pthread_mutex_unlock(&lock);
    return valid;
}

int eidGetFrameInfo(void *frame, EidFrameInfo *info)
{
    pthread_mutex_lock(&lock);
    Frame *f = find_held(frame);
    if (f)
        *info = f->info;
    pthread_mutex_unlock(&lock);
    return f ? eidErrorOK : eidErrorInvalidHandle;
}

/* Callbacks */

int eidRegisterFrameCallback(void *camera, EidFrameCallback cb, void *userData)
{
    pthread_mutex_lock(&lock);
    Camera *c = find_camera(camera);
    if (c) {
        c->frameCb = cb;
        c->frameData = userData;
    }
    pthread_mutex_unlock(&lock);
    return c ? eidErrorOK : eidErrorInvalidHandle;
}

int eidRegisterConnectionCallback(void *camera, EidConnectionCallback cb, void *userData)
{
    pthread_mutex_lock(&lock);
    Camera *c = find_camera(camera);
    if (c) {
        c->connCb = cb;
        c->connData = userData;
    }
    pthread_mutex_unlock(&lock);
    return c ? eidErrorOK : eidErrorInvalidHandle;
}

int eidRegisterFeatureUpdateCallback(void *camera, EidFeatureUpdateCallback cb, void *userData)
{
    pthread_mutex_lock(&lock);
    Camera *c = find_camera(camera);
    if (c) {
        c->featCb = cb;
        c->featData = userData;
    }
    pthread_mutex_unlock(&lock);
    return c ? eidErrorOK : eidErrorInvalidHandle;
}
