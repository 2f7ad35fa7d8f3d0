#!/bin/sh
# Starts the FlexReport server stand-in (stubs/SPLMServer) and the SPLM client service under Mono's service host,
# with stubs/ (cmd.exe, pdlice) on PATH. Ctrl-C, or kill of the mono-service process, stops both.
# Usage: ./start-service.sh [server address]   (default http://127.0.0.1:8731/SPLMService)
cd "$(dirname "$0")"
PATH="$PWD/stubs:$PATH"
export PATH
mono bin/SPLMServer.exe "${1:-http://127.0.0.1:8731/SPLMService}" &
server=$!
trap 'kill $server' EXIT
mono /usr/lib/mono/4.5/mono-service.exe -l:"$PWD/bin/service.lock" -d:"$PWD/bin" "FENROTOR FlexReport SPLM.exe"
