#!/usr/bin/env bash
# Starts the server stand-ins on 127.0.0.1 in the background: the game server (http 10080), the network time
# server (udp 10123) and the receipt check that always refuses (http 10081), the ports that
# src/Resources/ServerConfig.json and Configuration.json name. `start.sh stop` ends them.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
out=${GAME_SERVERS_DIR:-/tmp/game-servers}
if [ -f "$out/pids" ]; then
    kill $(cat "$out/pids") 2>/dev/null || true
    rm -f "$out/pids"
fi
[ "${1:-}" = stop ] && exit 0
mkdir -p "$out"
for server in GameServer NtpServer ReceiptCheck; do
    dotnet build -nologo -v q "$here/$server/$server.csproj" -o "$out/$server" > "$out/$server.build.txt" \
        || { cat "$out/$server.build.txt"; exit 1; }
done
dotnet "$out/GameServer/GameServer.dll" --port 10080 --secret YOUR_SECRET_KEY > "$out/GameServer.log" 2>&1 &
echo $! >> "$out/pids"
dotnet "$out/NtpServer/NtpServer.dll" --port 10123 > "$out/NtpServer.log" 2>&1 &
echo $! >> "$out/pids"
dotnet "$out/ReceiptCheck/ReceiptCheck.dll" --port 10081 > "$out/ReceiptCheck.log" 2>&1 &
echo $! >> "$out/pids"
for i in $(seq 1 50); do
    if [ "$(grep -l listening "$out"/*.log | wc -l)" -eq 3 ]; then
        exit 0
    fi
    sleep 0.2
done
echo "the server stand-ins did not start:"; tail -n 5 "$out"/*.log
exit 1
