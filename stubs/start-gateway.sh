#!/bin/bash
# Starts the gateway on its stand-ins, everything in run/: builds, creates the SQLite database of the SQL Server
# stand-in from the schema when it is missing, puts the GSM modem stand-in on the far end of a socat pty pair
# (/tmp/zenvonex-modem, the port in ModemConfig.xml), then runs the gateway under Mono with the pty library
# preloaded. Arguments go to the gateway (parttest).
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
gcc -shared -fPIC -o "$root/stubs/ptyioctl.so" "$root/stubs/ptyioctl.c" -ldl
dotnet build "$root/Zenvonex.slnx" -nologo -v q
bin=$root/Zenvonex.SMS.Server/bin/Debug/net48
mkdir -p "$root/run" && cd "$root/run"
[ -f zenvonex.db ] || mono "$bin/SqlServerStandIn.exe" zenvonex.db "$bin/Database/Schema.sql"
touch sim.txt outbox.txt
socat pty,link=/tmp/zenvonex-modem,raw,echo=0 \
  EXEC:"mono $root/stubs/ModemStandIn/bin/Debug/net48/ModemStandIn.exe ${MODEM_IMEI:-356938035643809} $PWD/sim.txt $PWD/outbox.txt" &
trap "kill $! 2>/dev/null" EXIT
while [ ! -e /tmp/zenvonex-modem ]; do sleep 0.2; done
LD_PRELOAD=$root/stubs/ptyioctl.so mono "$bin/Zenvonex.SMS.Server.exe" "$@"
