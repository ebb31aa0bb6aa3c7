#!/usr/bin/env bash
# Starts the game server stand-in on a loopback port, runs the Player against it (commands on
# standard input) and stops the server when the Player ends.
# Usage: ./start.sh [PLAYERPREFS_FILE [DEVICE_ID]]   (PORT=8087 by default)
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8087}
PREFS=${1:-$PWD/playerprefs.txt}
dotnet build stubs/Server -nologo -v q >/dev/null
dotnet build Player -nologo -v q >/dev/null
dotnet stubs/Server/bin/Debug/net10.0/Server.dll "$PORT" &
SERVER=$!
trap 'kill $SERVER 2>/dev/null' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/"$PORT") 2>/dev/null; do sleep 0.1; done
dotnet Player/bin/Debug/net10.0/Player.dll "http://127.0.0.1:$PORT/" "$PREFS" "${@:2}"
