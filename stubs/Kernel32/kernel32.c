/*
 * Stand-in for kernel32's GetShortPathName, which VALLEVEX imports (IO/FileHelper.cs) to
 * turn paths into their 8.3 form before handing them to native code. Outside Windows a path
 * has no short form: the path is its own short path. As on Windows, the result is 0 for a
 * path that does not exist, and the needed buffer length when the buffer is too small.
 * Built into libkernel32.so; Mono maps only this entry onto it (dllentry in VALLEVEX.exe.config).
 */
#include <string.h>
#include <unistd.h>

int GetShortPathName(const char *path, char *shortPath, int length)
{
    int needed = (int)strlen(path);
    if (access(path, F_OK) != 0) return 0;
    if (needed + 1 > length) return needed + 1;
    memcpy(shortPath, path, needed + 1);
    return needed;
}
