#!/usr/bin/env bash
# Builds everything and runs all tests under Mono and Xvfb (installs what is missing; runs as root).
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! ls /usr/lib/libgdiplus.so* >/dev/null 2>&1 || ! command -v gcc >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete libgdiplus xvfb gcc
fi
dotnet build SelleVel.slnx
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb-run -a mono "$runner" tests/SelleVel.Tests/bin/Debug/net48/SelleVel.Tests.dll -noshadow
