#!/usr/bin/env bash
# Starts the server stand-in in the background and the example in the foreground.
# Arguments go to the server (--notices FILE, --files DIR, --wall-type TYPE). Saved data is kept in
# PLAYERPREFS_FILE (default game.prefs), the server's data-transfer codes in TRANSFER_CODES_FILE
# (default transfer-codes.json), both relative to the folder this is run from.
args=()
while [ $# -gt 0 ]; do
	case "$1" in
		--notices|--files) args+=("$1" "$(realpath -m -- "$2")"); shift; shift ;;
		*) args+=("$1"); shift ;;
	esac
done
export PLAYERPREFS_FILE="$(realpath -m -- "${PLAYERPREFS_FILE:-game.prefs}")"
CODES="$(realpath -m -- "${TRANSFER_CODES_FILE:-transfer-codes.json}")"
cd "$(dirname "$0")/.."
out=$(dotnet build Game.sln -v q -nologo) || { echo "$out"; exit 1; }
PORT=${PORT:-8765}
dotnet stubs/Server/bin/Debug/net10.0/Server.dll --port "$PORT" --codes "$CODES" "${args[@]}" >/dev/null &
SERVER=$!
trap 'kill $SERVER 2>/dev/null' EXIT
sleep 1
WWW_SERVER="http://127.0.0.1:$PORT" dotnet example/bin/Debug/net10.0/Example.dll
