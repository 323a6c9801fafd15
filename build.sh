#!/usr/bin/env bash
# Installs what a fresh machine lacks (Debian's packages) and builds everything.
set -euo pipefail
cd "$(dirname "$0")"
packages="mono-devel mariadb-server mono-fastcgi-server4 nginx-light"
if ! dpkg -s $packages >/dev/null 2>&1; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y $packages
fi
dotnet build Backend.slnx -nologo -v q -clp:ErrorsOnly
