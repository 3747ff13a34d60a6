#!/usr/bin/env bash
# Starts the game: builds it, starts the game-server stand-in (stubs/Server) on 127.0.0.1:PORT in the
# background (its log goes to a file in the temp folder), points the game's http_proxy at it, runs the
# start program, and stops the server on exit.
# Usage: play/start.sh [PORT]   (default 8765)
set -e
cd "$(dirname "$0")/.."
port=${1:-8765}
log=${TMPDIR:-/tmp}/headmaster-server-$port.log
for project in play/Play.csproj stubs/Server/Server.csproj; do
    out=$(dotnet build "$project" -nologo -v q) || { echo "$out"; exit 1; }
done
: > "$log"
dotnet stubs/Server/bin/Debug/net10.0/Server.dll "$port" > "$log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
# wait (at most 10 s) until the server says it listens
for i in $(seq 50); do grep -q listening "$log" 2>/dev/null && break; sleep 0.2; done
echo "game server on 127.0.0.1:$port (log: $log)"
export http_proxy=http://127.0.0.1:$port HTTP_PROXY=http://127.0.0.1:$port https_proxy=http://127.0.0.1:$port HTTPS_PROXY=http://127.0.0.1:$port
dotnet play/bin/Debug/net10.0/Play.dll
