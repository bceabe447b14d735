#!/usr/bin/env bash
# Installs what is missing, builds every project and runs all the tests.
set -euo pipefail
cd "$(dirname "$0")"

need=()
command -v mono >/dev/null 2>&1 || need+=(mono-devel)
dpkg -s libgdiplus >/dev/null 2>&1 || need+=(libgdiplus)
# gcc builds the C stand-ins in stubs/native during the build (stubs/native/native.targets).
command -v gcc >/dev/null 2>&1 || need+=(gcc libc6-dev)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y "${need[@]}"
fi

# DBLibrary's tests and example use MariaDB on 127.0.0.1:3306 with the account that
# DBLibrary/appsettings.json names; DBHelper creates the database and tables itself.
if ! dpkg -s mariadb-server >/dev/null 2>&1; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
mariadb-admin ping >/dev/null 2>&1 || service mariadb start
mariadb -uroot <<'SQL'
CREATE USER IF NOT EXISTS 'station'@'localhost' IDENTIFIED BY 'station492';
CREATE USER IF NOT EXISTS 'station'@'127.0.0.1' IDENTIFIED BY 'station492';
GRANT ALL PRIVILEGES ON `accessstation`.* TO 'station'@'localhost', 'station'@'127.0.0.1';
SQL

# The code's paths use backslashes; Mono maps them.
export MONO_IOMAP=all

dotnet build AccessStation.sln
dotnet test AccessStation.sln --no-build
