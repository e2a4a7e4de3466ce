#!/usr/bin/env bash
# Builds every project of FilmQaPro.sln and runs the tests with xunit's console runner under
# Mono, inside Xvfb when there is no display. Ends with a line "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build FilmQaPro.sln -nologo -v q -clp:ErrorsOnly
pkgs=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: *//')
runner="$pkgs/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
# Run from the tests' output folder: the licence provider writes its log into the current folder.
cd tests/FilmQaPro.Tests/bin
tests=FilmQaPro.Tests.dll
xvfb=()
[ -n "${DISPLAY:-}" ] || xvfb=(xvfb-run -a -s "-screen 0 1280x1024x24")
log=$(mktemp)
set +e
"${xvfb[@]}" mono "$runner" "$tests" -noappdomain -parallel none "$@" 2>&1 | tee "$log"
rc=${PIPESTATUS[0]}
set -e
sum=$(grep -E '^=== TEST EXECUTION SUMMARY|Total: [0-9]+' "$log" | grep -oE 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' | tail -1 || true)
if [ -n "$sum" ]; then
  set -- $(echo "$sum" | grep -oE '[0-9]+')
  echo "$(($1 - $3 - $4)) passed, $(($3 + $2)) failed, $4 skipped"
fi
rm -f "$log"
exit "$rc"
