#!/usr/bin/env bash
# Starts the program: the Rhino host stand-in with the built plug-in and a 10 mm cube, with the
# stand-in services running. Type PrivivelConnect at its prompt; objects are picked by number.
set -euo pipefail
cd "$(dirname "$0")"
source ./env.sh
dotnet build ElleVel.sln -nologo -v q >/dev/null
mono stubs/RhinoHost/bin/Debug/net48/RhinoHost.exe src/bin/Debug/net48/ElleVel.dll stubs/RhinoHost/cube.stl
