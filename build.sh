#!/bin/bash
# Builds the SDK, its tests, the example and the stand-ins (stubs/bin).
set -e
cd "$(dirname "$0")"
dotnet build tests/ZalreTix.Tests.csproj -nologo -v q -clp:NoSummary
if [ -f example/Example.csproj ]; then
    dotnet build example/Example.csproj -nologo -v q -clp:NoSummary
fi
dotnet build stubs/StoreServer/StoreServer.csproj -nologo -v q -clp:NoSummary -o stubs/bin/server
dotnet build stubs/HostStandIn/HostStandIn.csproj -nologo -v q -clp:NoSummary -o stubs/bin/hostbuild
mkdir -p stubs/bin/launcher/data
cp stubs/bin/hostbuild/HostStandIn.exe stubs/bin/launcher/cefBelreNiaSDK.exe
cp stubs/bin/hostbuild/HostStandIn.exe stubs/bin/launcher/UpdateChecker.exe
gcc -shared -fPIC -o stubs/bin/libuser32.so stubs/user32.c
# BelreNiaSDK.EnumWindows imports "user32.Dll"; Mono looks that name up case by case.
ln -sf libuser32.so stubs/bin/libuser32.Dll.so
