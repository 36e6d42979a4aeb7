#!/usr/bin/env bash
# Builds the native engine stand-in (libBraravikEngineNative.so) with the machine's C compiler.
# Usage: build.sh <output folder>. Braravik.Engine/Braravik.Engine.csproj runs it on every non-Windows build.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
out="${1:-$here/bin}"
mkdir -p "$out"
"${CC:-cc}" -shared -fPIC -O2 -Wall -o "$out/libBraravikEngineNative.so" "$here/imageprocessor.c" "$here/pdfcreator.c"
