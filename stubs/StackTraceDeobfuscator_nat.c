/* Stand-in for StackTraceDeobfuscator_nat.dll, the protection's native part, which can't be had
 * here. It does no more than let Allavan.RuntimeGuard run: AC2bYQU9l remembers the path it is given,
 * and ABXFp and e answer true only for a path that was registered and is a file. Built with gcc as
 * libStackTraceDeobfuscator_nat.so. */
#include <string.h>
#include <sys/stat.h>

static char registered[4096];

void AC2bYQU9l(const char *path)
{
    if (path)
        strncpy(registered, path, sizeof(registered) - 1);
}

int ABXFp(const char *path, int baseAddress)
{
    struct stat info;
    (void)baseAddress;
    return path && registered[0] && strcmp(path, registered) == 0 && stat(path, &info) == 0 && S_ISREG(info.st_mode);
}

int e(const char *path, int baseAddress)
{
    return ABXFp(path, baseAddress);
}
