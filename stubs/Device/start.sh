#!/usr/bin/env bash
# Starts the backend stand-in on a free loopback port and the app on the device stand-in, pointed at it through
# the app's server list and helpdesk-host setting; the device then takes commands from standard input (see README.md).
set -euo pipefail
cd "$(dirname "$0")/../.."

dotnet build stubs/Server/Server.csproj -v q -nologo >&2
dotnet build stubs/Device/Device.csproj -v q -nologo >&2

log=$(mktemp)
dotnet stubs/Server/bin/Debug/net10.0/Server.dll --port 0 >"$log" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until grep -q '^https' "$log"; do
	kill -0 $server
	sleep 0.2
done

# The helpdesk host is the stand-in's TLS port; its certificate is made trusted for the app's run.
SSL_CERT_FILE=stubs/Server/standin.crt dotnet stubs/Device/bin/Debug/net10.0/Device.dll --server "$(grep -m1 '^http:' "$log")" \
	--helpdesk "$(grep -m1 '^https:' "$log" | cut -d/ -f3)" "$@"
