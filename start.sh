#!/usr/bin/env bash
# Starts the portal replacement and the device together: type the device's commands, one a line (quit ends).
set -e
cd "$(dirname "$0")"
dotnet build CalmeVel.slnx -v q -nologo >&2
export PORTAL_PORT=${PORTAL_PORT:-8808} PORTAL_ADDRESS=${PORTAL_ADDRESS:-http://127.0.0.1:${PORTAL_PORT:-8808}}
dotnet stubs/Portal/bin/Debug/net10.0/Portal.dll >.portal.log 2>&1 &
portal=$!
trap 'kill $portal' EXIT
sleep 1
dotnet stubs/Device/bin/Debug/net10.0/Device.dll "$@"
