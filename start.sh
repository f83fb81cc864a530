#!/usr/bin/env bash
# Starts the GameServer stand-in on 127.0.0.1 (port $GAME_SERVER_PORT, default 8081) and the Player together;
# the server stops when the Player ends. Arguments go to the Player (see README).
set -euo pipefail
cd "$(dirname "$0")"
for project in stubs/GameBase stubs/GameServer stubs/Player; do
	out=$(dotnet build "$project" -nologo -v q 2>&1) || { echo "$out"; exit 1; }
done
port=${GAME_SERVER_PORT:-8081}
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --port "$port" --root stubs/GameServer/www \
	--gamebase stubs/GameBase/bin/Debug/net10.0/GameBase.dll &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 100); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.1; done
dotnet stubs/Player/bin/Debug/net10.0/Player.dll --platform-url "http://127.0.0.1:$port/platform.json" "$@"
