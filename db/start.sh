# Starts a private PostgreSQL cluster for GIS GMP and exports GISGMP_DB. Source it: . db/start.sh
# Installs PostgreSQL when absent; runs the server as user postgres on 127.0.0.1:${PGPORT:-55432};
# recreates database gisgmp from db/schema.sql on every run.
gisgmp_port=${PGPORT:-55432}
if ! ls /usr/lib/postgresql/*/bin/pg_ctl >/dev/null 2>&1; then
    apt-get update -q >/dev/null && DEBIAN_FRONTEND=noninteractive apt-get install -y -q postgresql >/dev/null
fi
gisgmp_bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
gisgmp_data=/tmp/gisgmp-pg-$gisgmp_port
if [ ! -f "$gisgmp_data/PG_VERSION" ]; then
    mkdir -p "$gisgmp_data" && chown postgres "$gisgmp_data" && chmod 700 "$gisgmp_data"
    runuser -u postgres -- "$gisgmp_bin/initdb" -D "$gisgmp_data" -A trust -U postgres >/dev/null
fi
if ! runuser -u postgres -- "$gisgmp_bin/pg_ctl" -D "$gisgmp_data" status >/dev/null 2>&1; then
    runuser -u postgres -- "$gisgmp_bin/pg_ctl" -D "$gisgmp_data" -l "$gisgmp_data/server.log" -w \
        -o "-p $gisgmp_port -k /tmp -c listen_addresses=127.0.0.1" start >/dev/null
fi
PGOPTIONS=--client-min-messages=warning "$gisgmp_bin/psql" -h 127.0.0.1 -p "$gisgmp_port" -U postgres -q -v ON_ERROR_STOP=1 \
    -c 'DROP DATABASE IF EXISTS gisgmp WITH (FORCE)' -c 'CREATE DATABASE gisgmp' &&
PGOPTIONS=--client-min-messages=warning "$gisgmp_bin/psql" -h 127.0.0.1 -p "$gisgmp_port" -U postgres -d gisgmp -q -v ON_ERROR_STOP=1 \
    -f "$(dirname "${BASH_SOURCE[0]}")/schema.sql" &&
export GISGMP_DB="Host=127.0.0.1;Port=$gisgmp_port;Database=gisgmp;Username=postgres"
