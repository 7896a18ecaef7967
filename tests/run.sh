#!/usr/bin/env bash
# Builds the program and its tests, then runs every test with xunit's console runner under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/WelneLix.Tests.csproj -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
export MONO_IOMAP=all
xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" tests/bin/Debug/net48/WelneLix.Tests.dll -parallel none -noshadow "$@"
