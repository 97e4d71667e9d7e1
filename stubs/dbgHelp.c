/* Stand-in for Windows' dbgHelp.dll, built into libdbgHelp.so for Mono: only the one function that
   FileUtility.CreateDir calls. Creates each missing folder of the path up to its last separator
   ('/' or '\', as in the Windows original); returns nonzero when they all exist, zero when one can't be made. */
#include <errno.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

int MakeSureDirectoryPathExists(const char *name)
{
    char *path = strdup(name);
    int ok = 1;
    for (char *p = path; ok && *p; p++)
    {
        if (p == path || (*p != '/' && *p != '\\'))
            continue;
        *p = '\0';
        ok = mkdir(path, 0777) == 0 || errno == EEXIST;
        *p = '/';
    }
    free(path);
    return ok;
}
