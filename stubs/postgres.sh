#!/bin/bash
# 替代品：用一个临时的 PostgreSQL 实例（127.0.0.1）代替医院的数据库服务器，
# 建库 mordor，载入 src/Mordor.sql，在标准输出给出连接串。
set -e
Port=${MORDOR_PORT:-54329}
Bin=/usr/lib/postgresql/15/bin
Here=$(cd "$(dirname "$0")" && pwd)
AsPostgres() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

if ! $Bin/pg_isready -q -h 127.0.0.1 -p $Port; then
	Data=$(mktemp -d)
	[ "$(id -u)" = 0 ] && chown postgres "$Data"
	AsPostgres $Bin/initdb -D "$Data" -U postgres -A trust --locale=C >/dev/null
	AsPostgres $Bin/pg_ctl -D "$Data" -l "$Data/log" -w -o "-h 127.0.0.1 -p $Port -k $Data" start >/dev/null
fi
AsPostgres $Bin/dropdb -h 127.0.0.1 -p $Port -U postgres --if-exists mordor
AsPostgres $Bin/createdb -h 127.0.0.1 -p $Port -U postgres mordor
AsPostgres $Bin/psql -q -h 127.0.0.1 -p $Port -U postgres -d mordor -v ON_ERROR_STOP=1 < "$Here/../src/Mordor.sql" >/dev/null
echo "Host=127.0.0.1;Port=$Port;Username=postgres;Database=mordor"
