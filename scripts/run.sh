#!/usr/bin/env bash
# Usage: bash scripts/run.sh test | start
#   test   builds the API and runs the test suite
#   start  runs the API in Development on http://127.0.0.1:5000
# Both first make sure MariaDB is installed, running and has the API's user, and start the local
# payment and Meta Graph stand-ins from stubs/ (stopped again when this script ends).
set -euo pipefail
cd "$(dirname "$0")/.."
mode=${1:-}
[[ $mode == test || $mode == start ]] || { echo "usage: bash scripts/run.sh test|start" >&2; exit 2; }

if ! dpkg-query -W -f='${Status}' mariadb-server 2>/dev/null | grep -q 'ok installed'; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi
if ! mariadb-admin ping --silent >/dev/null 2>&1; then
  service mariadb start >/dev/null
fi
# The user of the connection strings in src/appsettings*.json; it may create the databases whose
# names start with "drarolio" (the tests make a fresh one per fixture).
mariadb -e "CREATE USER IF NOT EXISTS 'drarolio'@'localhost' IDENTIFIED BY 'drarolio-dev';
  GRANT ALL PRIVILEGES ON \`drarolio%\`.* TO 'drarolio'@'localhost';"

dotnet build stubs -nologo -v q
dotnet run --no-build --project stubs &
stubs=$!
trap 'kill $stubs 2>/dev/null || true' EXIT
for port in 5101 5102; do
  for _ in $(seq 50); do (echo >/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
done

if [[ $mode == test ]]; then
  dotnet test tests -nologo
else
  ASPNETCORE_ENVIRONMENT=Development dotnet run --project src --urls http://127.0.0.1:5000
fi
