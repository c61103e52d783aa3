/*
 * Stand-in for HolterHelper.dll, the native helper that uncompresses the samples of a Holter
 * data file, which VALLEVEX imports as "Dependences\ECGFormat\HolterHelper.dll"
 * (IO/HLT/FileFormatHolter.cs, GetUncompressedData). That library is outside code and not to be
 * had; this plain one has only that function, with the same signature. It is built into
 * libHolterHelper.so and Mono maps the import onto it through the dllmap in VALLEVEX.exe.config.
 *
 * It reads the samples file FileFormatHolter writes (little-endian), with the samples in its
 * own plain layout, not the maker's compression:
 *   0  u32 count                 4  count signal words { u16 lo; u16 hi; }
 *   then the samples, uncompressed: frames of one byte per signal, frame after frame.
 * The frame width is the buffer size over the estimated sample count (the caller sizes the
 * buffer for its signals). Up to the buffer size is copied; the result is the number of whole
 * frames copied, 0 when the file can't be read.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

int GetUncompressedData(const char *path, unsigned char *uncompressedData, int ver, int SampleRate,
                        int SampleNumEstimation, int SignalRes, int PQDLen, int LLen, int PLen, int QRSLen)
{
    unsigned char head[4];
    uint32_t count;
    size_t copied;
    int frame;
    FILE *f;

    if (SampleNumEstimation <= 0 || ver < SampleNumEstimation)
        return 0;
    frame = ver / SampleNumEstimation;

    f = fopen(path, "rb");
    if (!f)
        return 0;
    if (fread(head, 1, 4, f) != 4) {
        fclose(f);
        return 0;
    }
    memcpy(&count, head, 4);
    if (fseek(f, 4L * count, SEEK_CUR) != 0) {
        fclose(f);
        return 0;
    }
    copied = fread(uncompressedData, 1, (size_t)ver, f);
    fclose(f);
    return (int)(copied / (size_t)frame);
}
