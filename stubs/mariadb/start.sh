#!/usr/bin/env bash
# Stands in for the Oracle server the library was written for: starts MariaDB in Oracle mode
# (settings in my.cnf beside this file) and makes the database obrolor, user obrolor / obrolor,
# with the functions in functions.sql and the tables in src/schema.sql.
#
# Runs as root, without systemd and without standard input; runs again safely (the database is
# made anew each time). Usage, from anywhere: stubs/mariadb/start.sh
set -euo pipefail
export PATH="$PATH:/usr/local/sbin:/usr/sbin:/sbin"

HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
ROOT="$(cd "$HERE/../.." && pwd)"
CONF="$HERE/my.cnf"
DATADIR="/var/lib/obrolor-mariadb"
RUNDIR="/run/mysqld"
SOCKET="$RUNDIR/mysqld.sock"
PIDFILE="$RUNDIR/obrolor-mariadb.pid"
LOG="$DATADIR.log"
# The settings the data dir was made with; lower_case_table_names cannot change afterwards.
MARK="$DATADIR/obrolor-lower-case-table-names-1"

as_root()
{
    mariadb --protocol=socket --socket="$SOCKET" --user=root "$@"
}

server_answers()
{
    mariadb-admin --protocol=socket --socket="$SOCKET" --user=root --connect-timeout=2 ping >/dev/null 2>&1
}

# 1. The server package.
if ! command -v mariadbd >/dev/null 2>&1 || ! command -v mariadb-install-db >/dev/null 2>&1 \
    || ! command -v mariadb >/dev/null 2>&1
then
    echo "Installing mariadb-server..."
    export DEBIAN_FRONTEND=noninteractive
    apt-get update </dev/null
    apt-get install -y --no-install-recommends mariadb-server mariadb-client </dev/null
fi

install -d -o mysql -g mysql "$RUNDIR"

# 2. A server already answering on the socket is used only if it has these settings; one started
#    otherwise (such as the distribution's own, on its own data dir) is shut down for ours.
if server_answers
then
    settings="$(as_root -N -B -e "SELECT CONCAT(@@lower_case_table_names, ' ', @@port, ' ', IF(@@sql_mode LIKE '%ORACLE%' AND @@sql_mode LIKE '%EMPTY_STRING_IS_NULL%' AND @@sql_mode LIKE '%STRICT_TRANS_TABLES%', 'oracle', 'other'))")"
    if [ "$settings" != "1 3306 oracle" ]
    then
        echo "A MariaDB server with other settings ($settings) answers on $SOCKET: shutting it down."
        mariadb-admin --protocol=socket --socket="$SOCKET" --user=root shutdown
        for _ in $(seq 1 60)
        do
            server_answers || break
            sleep 1
        done
    fi
fi

# 3. Our own data dir, made with lower_case_table_names=1; one made otherwise is made anew.
if ! server_answers
then
    if [ ! -f "$MARK" ]
    then
        echo "Initializing $DATADIR..."
        rm -rf "$DATADIR"
        install -d -o mysql -g mysql "$DATADIR"
        mariadb-install-db --defaults-file="$CONF" --datadir="$DATADIR" --user=mysql \
            --auth-root-authentication-method=socket --skip-test-db >"$LOG" 2>&1 \
            || { cat "$LOG"; exit 1; }
        touch "$MARK"
    fi

    echo "Starting MariaDB..."
    setsid nohup mariadbd --defaults-file="$CONF" --datadir="$DATADIR" --user=mysql \
        --socket="$SOCKET" --pid-file="$PIDFILE" --log-error="$LOG" </dev/null >/dev/null 2>&1 &

    for _ in $(seq 1 60)
    do
        server_answers && break
        sleep 1
    done
    if ! server_answers
    then
        echo "MariaDB did not answer within 60 s; its log ($LOG) ends:"
        tail -n 30 "$LOG" || true
        exit 1
    fi
fi

# 4. The database and its user, made anew.
as_root <<'SQL'
DROP DATABASE IF EXISTS obrolor;
CREATE DATABASE obrolor CHARACTER SET utf8mb4 COLLATE utf8mb4_nopad_bin;
DROP USER IF EXISTS 'obrolor'@'localhost', 'obrolor'@'127.0.0.1';
CREATE USER 'obrolor'@'localhost' IDENTIFIED BY 'obrolor';
CREATE USER 'obrolor'@'127.0.0.1' IDENTIFIED BY 'obrolor';
GRANT ALL PRIVILEGES ON obrolor.* TO 'obrolor'@'localhost';
GRANT ALL PRIVILEGES ON obrolor.* TO 'obrolor'@'127.0.0.1';
SQL

# 5. The functions Oracle has and MariaDB lacks, then the project's tables.
as_root obrolor <"$HERE/functions.sql"
if [ -f "$ROOT/src/schema.sql" ]
then
    as_root obrolor <"$ROOT/src/schema.sql"
    echo "Loaded src/schema.sql."
else
    echo "No src/schema.sql: the database obrolor has no tables."
fi

echo "MariaDB is ready: Server=localhost;Port=3306;Database=obrolor;User ID=obrolor;Password=obrolor"
