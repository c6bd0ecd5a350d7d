#!/usr/bin/env bash
# Builds the plug-in and its stand-ins from nothing, starts the stand-in services and runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
source ./env.sh
dotnet test ElleVel.sln "$@"
