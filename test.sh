#!/usr/bin/env bash
# Builds the solution and runs the xunit tests under Mono and Xvfb; prints "N passed, N failed".
set -u
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get update -q && apt-get install -y -q mono-complete xvfb xauth || exit 1
fi
# The firmware tests start Debian's FTP server (pyftpdlib) on 127.0.0.1.
if ! /usr/bin/python3 -c "import pyftpdlib" 2>/dev/null; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get update -q && apt-get install -y -q python3-pyftpdlib || exit 1
fi
dotnet build CybeNix.sln || exit 1
out=$(mktemp)
MONO_IOMAP=all xvfb-run -a mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
    tests/CybeNix.Tests/bin/Debug/net48/CybeNix.Tests.dll -noshadow 2>&1 | tee "$out"
summary=$(grep -E "Total: [0-9]+" "$out" | tail -n 1)
rm -f "$out"
[ -n "$summary" ] || { echo "0 passed, 0 failed (the test run gave no summary)"; exit 1; }
total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
errors=$(echo "$summary" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
skipped=$(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
failed=$((failed + errors))
echo "$((total - failed - skipped)) passed, $failed failed"
[ "$failed" -eq 0 ] && [ "$total" -gt 0 ]
