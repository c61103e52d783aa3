/*
 * Stand-in for ECGLib.dll, the Tordalin recorder maker's native record library, which
 * VALLEVEX imports as "Dependences\ECGLIB\ECGLib.dll" (cdecl; IO/Tordalin/NativeMethods.cs).
 * That library is outside code and not to be had; this plain one has only the functions
 * TordalinDataReader calls, with the same signatures. It is built into libECGLib.so and Mono
 * maps the import onto it through the dllmap in VALLEVEX.exe.config.
 *
 * It serves records in its own plain layout (little-endian), not the maker's format:
 *   0  char[8]  "ECGLIBSI"
 *   8  char[16] key: all zero for a plain record, else the key that opens it
 *  24  char[16] name of the one signal stream
 *  40  u32 start time (seconds)      44  u32 sample rate x 65536
 *  48  u8 resolution (bits)          49  u8 channels
 *  50  u16 profile strings P         52  u32 samples per channel N
 *  56  u32 annotations A             60  double mV per ADU      68  double mV at ADU 0
 *  76  N frames of u16 samples, one per channel
 *  then A annotations  { u32 sample; u16 type; char stream[18]; }            (24 bytes)
 *  then P strings      { char stream[18]; char name[30]; char value[80]; }   (128 bytes)
 * Errors: 1 the file can't be read, 3 not such a record, 8 missing or wrong key, 4 the file
 * is shorter than its header says (repairable: ECGLIB_RecordRepair keeps the whole frames that
 * are there and drops annotations and strings).
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define HEADER 76
#define ANN 24
#define PROF 128

typedef struct { unsigned char *data; long size; uint32_t n, a; uint16_t p; uint8_t ch; } Record;
typedef struct { Record *rec; uint32_t pos; } SignalStream;
typedef struct { Record *rec; char name[18]; uint32_t next; } AnnotationStream;
typedef struct { uint32_t sample; uint16_t type; } Annotation;
typedef struct { Record *rec; } Directory;

static uint32_t last_error;

static uint32_t u32(const unsigned char *p) { uint32_t v; memcpy(&v, p, 4); return v; }
static uint16_t u16(const unsigned char *p) { uint16_t v; memcpy(&v, p, 2); return v; }
static double f64(const unsigned char *p) { double v; memcpy(&v, p, 8); return v; }

uint32_t ECGLIB_GetLastError(void) { return last_error; }

static Record *fail(Record *r, uint32_t err)
{
    if (r) { free(r->data); free(r); }
    last_error = err;
    return NULL;
}

void *ECGLIB_RecordOpenEx(const char *file, uint8_t mode, uint16_t encryption, const char *ekey, const char *dkey)
{
    Record *r = calloc(1, sizeof(Record));
    FILE *f = fopen(file, "rb");
    if (!f) return fail(r, 1);
    fseek(f, 0, SEEK_END);
    r->size = ftell(f);
    fseek(f, 0, SEEK_SET);
    r->data = malloc(r->size + 1);
    long got = (long)fread(r->data, 1, r->size, f);
    fclose(f);
    if (got != r->size) return fail(r, 1);
    if (r->size < HEADER || memcmp(r->data, "ECGLIBSI", 8) != 0) return fail(r, 3);

    char key[17] = { 0 };
    memcpy(key, r->data + 8, 16);
    if (key[0] && (encryption == 0 || !dkey || strcmp(key, dkey) != 0)) return fail(r, 8);

    r->ch = r->data[49];
    r->p = u16(r->data + 50);
    r->n = u32(r->data + 52);
    r->a = u32(r->data + 56);
    if ((long)HEADER + (long)r->n * r->ch * 2 + (long)r->a * ANN + (long)r->p * PROF > r->size) return fail(r, 4);
    last_error = 0;
    return r;
}

void *ECGLIB_RecordOpen(const char *file, uint8_t mode) { return ECGLIB_RecordOpenEx(file, mode, 0, NULL, NULL); }

int ECGLIB_RecordClose(void *record)
{
    Record *r = record;
    free(r->data);
    free(r);
    return 0;
}

int ECGLIB_RecordIsPotentiallyRepairable(uint32_t err) { return err == 4; }

uint32_t ECGLIB_RecordRepair(const char *file, void *progress, void *context)
{
    unsigned char head[HEADER];
    FILE *f = fopen(file, "r+b");
    if (!f) return 1;
    if (fread(head, 1, HEADER, f) != HEADER || memcmp(head, "ECGLIBSI", 8) != 0 || head[49] == 0) { fclose(f); return 2; }
    fseek(f, 0, SEEK_END);
    long frames = (ftell(f) - HEADER) / (head[49] * 2);
    uint32_t n = (uint32_t)frames, zero = 0;
    uint16_t zero16 = 0;
    fseek(f, 50, SEEK_SET); fwrite(&zero16, 2, 1, f);
    fseek(f, 52, SEEK_SET); fwrite(&n, 4, 1, f);
    fseek(f, 56, SEEK_SET); fwrite(&zero, 4, 1, f);
    fclose(f);
    return 0;
}

void *ECGLIB_DirectoryOpen(void *record) { Directory *d = malloc(sizeof(Directory)); d->rec = record; return d; }
void ECGLIB_DirectoryClose(void *dir) { free(dir); }
const char *ECGLIB_DirectoryGetName(void *dir) { return (const char *)((Directory *)dir)->rec->data + 24; }
uint16_t ECGLIB_DirectoryGetFlags(void *dir) { return 1; }   /* the one entry: the signal stream */
int ECGLIB_DirectoryNext(void *dir) { return 0; }

void *ECGLIB_SignalStreamOpen(void *record, const char *name, uint8_t mode)
{
    Record *r = record;
    if (strncmp((const char *)r->data + 24, name, 16) != 0) return NULL;
    SignalStream *s = calloc(1, sizeof(SignalStream));
    s->rec = r;
    return s;
}

int ECGLIB_SignalStreamClose(void *stream) { free(stream); return 0; }
uint32_t ECGLIB_SignalStreamLength(void *s) { return ((SignalStream *)s)->rec->n; }
uint32_t ECGLIB_SignalStreamGetStartTimeLocal(void *s) { return u32(((SignalStream *)s)->rec->data + 40); }
uint32_t ECGLIB_SignalStreamGetSampleRateX65536(void *s) { return u32(((SignalStream *)s)->rec->data + 44); }
int ECGLIB_SignalStreamGetResolution(void *s) { return ((SignalStream *)s)->rec->data[48]; }
int ECGLIB_SignalStreamGetNumberOfChannels(void *s) { return ((SignalStream *)s)->rec->ch; }

double ECGLIB_SignalStreamADUToPhys(void *s, double adu)
{
    const unsigned char *d = ((SignalStream *)s)->rec->data;
    return f64(d + 68) + adu * f64(d + 60);
}

/* Up to count samples of every channel from the current position, channel after channel. */
int ECGLIB_SignalStreamRead(void *stream, uint16_t *buffer, int count)
{
    SignalStream *s = stream;
    Record *r = s->rec;
    uint32_t n = r->n - s->pos < (uint32_t)count ? r->n - s->pos : (uint32_t)count;
    for (uint32_t k = 0; k < n; k++)
        for (int c = 0; c < r->ch; c++)
            buffer[c * count + k] = u16(r->data + HEADER + ((size_t)(s->pos + k) * r->ch + c) * 2);
    s->pos += n;
    return (int)n;
}

static const unsigned char *annotation_at(Record *r, uint32_t i) { return r->data + HEADER + (size_t)r->n * r->ch * 2 + (size_t)i * ANN; }
static const unsigned char *profile_at(Record *r, uint16_t i) { return annotation_at(r, r->a) + (size_t)i * PROF; }

/* An annotation stream is there when an annotation or a profile string names it. */
void *ECGLIB_AnnotationStreamOpen(void *signal, const char *name, uint8_t mode)
{
    Record *r = ((SignalStream *)signal)->rec;
    int found = 0;
    for (uint32_t i = 0; i < r->a && !found; i++) found = strncmp((const char *)annotation_at(r, i) + 6, name, 18) == 0;
    for (uint16_t i = 0; i < r->p && !found; i++) found = strncmp((const char *)profile_at(r, i), name, 18) == 0;
    if (!found) return NULL;
    AnnotationStream *a = calloc(1, sizeof(AnnotationStream));
    a->rec = r;
    strncpy(a->name, name, 17);
    return a;
}

void ECGLIB_AnnotationStreamClose(void *stream) { free(stream); }

void *ECGLIB_AnnotationStreamRead(void *stream)
{
    AnnotationStream *a = stream;
    for (; a->next < a->rec->a; a->next++)
    {
        const unsigned char *p = annotation_at(a->rec, a->next);
        if (strncmp((const char *)p + 6, a->name, 18) == 0)
        {
            Annotation *ann = malloc(sizeof(Annotation));
            ann->sample = u32(p);
            ann->type = u16(p + 4);
            a->next++;
            return ann;
        }
    }
    return NULL;
}

uint32_t ECGLIB_AnnotationGetSample(void *ann) { return ((Annotation *)ann)->sample; }
uint16_t ECGLIB_AnnotationGetType(void *ann) { return ((Annotation *)ann)->type; }
void ECGLIB_AnnotationClose(void *ann) { free(ann); }

uint16_t ECGLIB_AnnotationStreamReadProfileString(void *stream, const char *name, const char *def, uint32_t channel, char *dest, uint16_t size)
{
    AnnotationStream *a = stream;
    const char *value = def;
    char found[81] = { 0 };
    for (uint16_t i = 0; i < a->rec->p; i++)
    {
        const unsigned char *p = profile_at(a->rec, i);
        if (strncmp((const char *)p, a->name, 18) == 0 && strncmp((const char *)p + 18, name, 30) == 0)
        {
            memcpy(found, p + 48, 80);
            value = found;
            break;
        }
    }
    if (size == 0) return 0;
    strncpy(dest, value, size - 1);
    dest[size - 1] = 0;
    return (uint16_t)strlen(dest);
}
