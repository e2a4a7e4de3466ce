#!/usr/bin/env bash
# Starts the program: builds it when needed, then runs  mono FilmQaPro.exe [file]  in bin/
# (the program's folder, where it finds its seed database gafpt.sqlite) with MONO_IOMAP=all,
# under Xvfb when there is no display.
set -euo pipefail
[ $# -eq 0 ] || [ ! -e "$1" ] || set -- "$(realpath "$1")" "${@:2}"
cd "$(dirname "$0")"
if [ ! -f bin/FilmQaPro.exe ] || [ -n "$(find . -path ./bin -prune -o -newer bin/FilmQaPro.exe \( -name '*.cs' -o -name '*.csproj' \) -print -quit)" ]; then
  dotnet build FilmQaPro/FilmQaPro.csproj -nologo -v q -clp:ErrorsOnly
fi
if [ ! -f bin/FilmQaPro.exe ]; then
  echo "bin/FilmQaPro.exe cannot be built yet: the start (FilmQaPro) is still left out of the build (README.md)." >&2
  exit 1
fi
export MONO_IOMAP=all
cd bin
if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a -s "-screen 0 1280x1024x24" mono FilmQaPro.exe "$@"
fi
exec mono FilmQaPro.exe "$@"
