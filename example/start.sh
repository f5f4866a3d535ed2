#!/usr/bin/env bash
# Starts the server stand-in in the background and the example in the foreground.
# Arguments go to the server (--notices FILE, --files DIR, --wall-type TYPE).
cd "$(dirname "$0")/.."
dotnet build Game.sln -v q -nologo >/dev/null || exit 1
PORT=${PORT:-8765}
dotnet stubs/Server/bin/Debug/net10.0/Server.dll --port "$PORT" "$@" >/dev/null &
SERVER=$!
trap 'kill $SERVER 2>/dev/null' EXIT
sleep 1
WWW_SERVER="http://127.0.0.1:$PORT" PLAYERPREFS_FILE="${PLAYERPREFS_FILE:-game.prefs}" dotnet example/bin/Debug/net10.0/Example.dll
