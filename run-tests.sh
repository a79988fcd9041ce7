#!/usr/bin/env bash
# Installs Mono and Xvfb where they are missing, builds the step and its tests, runs the tests under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null; then
  sudo=$([ "$(id -u)" = 0 ] || echo sudo)
  $sudo apt-get update && DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y mono-complete xvfb
fi
dotnet build tests
out=$(mktemp)
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Rematrix.Tests.dll | tee "$out"
sed -n 's/.*Total: \([0-9]*\), Errors: [0-9]*, Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3/p' "$out" | { read -r t f s; echo "$((t - f - s)) passed, $f failed, $s skipped"; }
