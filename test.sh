#!/bin/bash
# Builds everything, then runs the tests under Mono inside the stand-ins' run environment.
set -e
cd "$(dirname "$0")"
./build.sh
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
cd tests/bin/Debug/net48
exec ../../../../stubs/run mono "$runner" ZalreTix.Tests.dll -parallel none "$@"
