#!/usr/bin/env bash
# Builds the web app and the gateway stand-in, and serves them: nginx on 127.0.0.1:8080 in front of
# fastcgi-mono-server4 on 127.0.0.1:9000, and the stand-in on 127.0.0.1:8090.
#   bash run.sh        serves until Ctrl-C, then stops all three
#   bash run.sh test   serves while the tests run, then stops all three
set -eu
cd "$(dirname "$0")"
dotnet build src/onlinepay.csproj -nologo -v q
dotnet build stubs/gateway/gateway.csproj -nologo -v q
mkdir -p host/logs
pids=""
trap 'kill $pids 2>/dev/null; wait' EXIT
trap 'exit 130' INT TERM
mono stubs/gateway/bin/gateway.exe & pids="$pids $!"
fastcgi-mono-server4 --applications=/:"$PWD/src/" --socket=tcp:127.0.0.1:9000 & pids="$pids $!"
nginx -p host/ -c nginx.conf -e logs/error.log & pids="$pids $!"
# Up when both answer; the first request also starts the ASP.NET application.
for i in $(seq 60); do
  curl -s -o /dev/null http://127.0.0.1:8080/ && curl -s -o /dev/null http://127.0.0.1:8090/ && break
  sleep 1
done
if [ "${1:-}" = test ]; then
  dotnet test tests -nologo
else
  echo "serving http://127.0.0.1:8080/onlinepay/ (Ctrl-C stops)"
  wait
fi
