#!/usr/bin/env bash
# Starts the game: the game server stand-in in the background and the player, which reads its
# typed commands from standard input. NO_SERVER=1 starts the player alone (the server is down).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_ENV_OPTIONS="${MONO_ENV_OPTIONS:-}"
export PERSISTENT_DATA_PATH="${PERSISTENT_DATA_PATH:-$PWD/save}"
export GAME_SERVER_DATA="${GAME_SERVER_DATA:-$PWD/server-data}"
dotnet build host/Player.csproj -nologo -v q -clp:ErrorsOnly >&2
server=""
if [ "${NO_SERVER:-}" != 1 ]; then
  dotnet build stubs/GameServer/GameServer.csproj -nologo -v q -clp:ErrorsOnly >&2
  mkdir -p "$GAME_SERVER_DATA"
  mono stubs/GameServer/bin/Debug/net48/GameServer.exe > "$GAME_SERVER_DATA/server.log" 2>&1 &
  server=$!
  trap 'kill $server 2>/dev/null' EXIT
  for _ in $(seq 50); do grep -q "listening" "$GAME_SERVER_DATA/server.log" 2>/dev/null && break; sleep 0.1; done
fi
mono host/bin/Debug/net48/Player.exe "$@"
