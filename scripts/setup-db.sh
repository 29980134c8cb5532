#!/usr/bin/env bash
# Installs and starts Firebird 3.0 if needed, creates a fresh database from stubs/ocs.sql and
# src/QRCODE_DAL/qrcode.sql, then runs the given command with OCS_CONNECTION_STRING set to it.
# Run as root: bash scripts/setup-db.sh COMMAND...
set -euo pipefail
cd "$(dirname "$0")/.."

if [[ ! -x /usr/sbin/fbguard || ! -x /usr/bin/isql-fb ]]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq firebird3.0-server firebird3.0-utils >/dev/null
fi

listening() { (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null; }
if ! listening; then
  su -s /bin/sh firebird -c "/usr/sbin/fbguard -daemon -forever"
  for _ in $(seq 50); do listening && break; sleep 0.2; done
  listening || { echo "Firebird did not start on localhost:3050" >&2; exit 1; }
fi

# Sets ISC_USER and ISC_PASSWORD, the random SYSDBA password the package wrote.
source /etc/firebird/3.0/SYSDBA.password
database=/var/lib/firebird/3.0/data/qrcode.fdb
rm -f "$database"
{
  echo "SET NAMES UTF8;"
  echo "CREATE DATABASE 'localhost:$database' DEFAULT CHARACTER SET ISO8859_1;"
  cat stubs/ocs.sql src/QRCODE_DAL/qrcode.sql
} | isql-fb -q -bail -user "$ISC_USER" -password "$ISC_PASSWORD"

export OCS_CONNECTION_STRING="DataSource=localhost;Port=3050;Database=$database;User=$ISC_USER;Password=$ISC_PASSWORD;Charset=UTF8"
exec "$@"
