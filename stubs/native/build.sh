#!/bin/sh
# Builds the native stand-in for Windows' shell32 SHGetFileInfo and advapi32
# LogonUser (winshim.c) for Mono on Linux, into the folder given as argument,
# which should be the folder of the assembly that declares the DllImports
# (normally the project's output folder, beside the .dll/.exe).
#
#   sh stubs/native/build.sh OUTDIR
#
# It writes the same shared object under the two file names that Mono 6.8's
# DllImport probing tries for the names used in the C# code:
#   libshell32.so        for [DllImport("shell32.dll")]
#   libadvapi32.DLL.so   for [DllImport("advapi32.DLL")]   (case matters)
# Needs gcc; libgdiplus (package libgdiplus, comes with mono-complete) is
# loaded at run time, not needed to build.
set -eu
if [ $# -ne 1 ]; then
    echo "usage: $0 OUTDIR" >&2
    exit 2
fi
here=$(cd "$(dirname "$0")" && pwd)
out=$1
CC=${CC:-gcc}
mkdir -p "$out"
"$CC" -shared -fPIC -O2 -Wall -Wextra -fvisibility=hidden \
    -o "$out/libshell32.so" "$here/winshim.c" -ldl
cp -f "$out/libshell32.so" "$out/libadvapi32.DLL.so"
echo "winshim: built $out/libshell32.so and $out/libadvapi32.DLL.so"
