# Sourced by test.sh and start.sh: installs what is missing, starts MariaDB and Redis
# (reused when already running) and creates the database `bravonor` (another name: DB_NAME=...;
# another checkout on this machine reuses the running servers with RUN_DIR=<that checkout>/.run).
# Set FRESH_DB=1 before sourcing (or call db_fresh) to drop and reload the database.
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
RUN="${RUN_DIR:-$ROOT/.run}"
DB="${DB_NAME:-bravonor}"
WEBROOT="$ROOT/001_BRAVONOR/src/BRAVONOR"
SCHEMA="$WEBROOT/App_Data/schema.sql"
mkdir -p "$RUN"
port_up() { (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null; }   # something answers on 127.0.0.1:$1

# --- packages: "command package" pairs, installed only when the command is missing
missing=""
for pair in "mono mono-complete" "fastcgi-mono-server4 mono-fastcgi-server4" "nginx nginx" \
            "mariadbd mariadb-server" "mariadb mariadb-client" "redis-server redis-server" \
            "ffmpeg ffmpeg" "espeak-ng espeak-ng"; do
  set -- $pair
  command -v "$1" >/dev/null 2>&1 || missing="$missing $2"
done
[ -e /usr/lib/mono/4.5/I18N.CJK.dll ] || missing="$missing mono-complete"
if [ -n "$missing" ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
  service mariadb stop >/dev/null 2>&1 || true   # the package may start its own server on 3306
fi

# --- MariaDB on a private data dir (clients go by TCP, so a server already on 3306 is reused)
SQL="mariadb --no-defaults -h127.0.0.1 -P3306 -uroot --default-character-set=utf8mb4"
mysql_up() { mariadb-admin --no-defaults -h127.0.0.1 -P3306 -uroot ping >/dev/null 2>&1; }
if ! mysql_up; then
  if [ ! -d "$RUN/mysql/mysql" ]; then
    mariadb-install-db --no-defaults --user=root --datadir="$RUN/mysql" \
      --auth-root-authentication-method=normal >"$RUN/mysql-install.log" 2>&1
  fi
  setsid mariadbd --no-defaults --user=root --datadir="$RUN/mysql" --socket="$RUN/mysql.sock" \
    --pid-file="$RUN/mysql.pid" --log-error="$RUN/mysql.err" --bind-address=127.0.0.1 --port=3306 \
    --lower-case-table-names=1 --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci \
    </dev/null >/dev/null 2>&1 &
  STARTED_MYSQL=1
  for i in $(seq 60); do mysql_up && break; sleep 1; done
  mysql_up || { echo "MariaDB did not start, see $RUN/mysql.err" >&2; tail -20 "$RUN/mysql.err" >&2; return 1; }
fi

db_create() {  # creates the database and its user; loads the schema when the database is new
  if [ -z "$($SQL -N -e "SHOW DATABASES LIKE '$DB'")" ]; then
    $SQL -e "CREATE DATABASE $DB CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci"
    $SQL $DB <"$SCHEMA" || { $SQL -e "DROP DATABASE $DB"; echo "schema.sql failed" >&2; return 1; }
  fi
  local h
  for h in 127.0.0.1 localhost; do
    $SQL -e "CREATE USER IF NOT EXISTS 'bravonor'@'$h' IDENTIFIED BY 'bravonor';
             GRANT ALL PRIVILEGES ON $DB.* TO 'bravonor'@'$h';
             GRANT SELECT ON mysql.proc TO 'bravonor'@'$h';"
  done
}
db_fresh() { $SQL -e "DROP DATABASE IF EXISTS $DB" && db_create; }
if [ "${FRESH_DB:-0}" = 1 ]; then db_fresh; else db_create; fi

# --- Redis, no persistence
redis_up() { [ "$(redis-cli -h 127.0.0.1 -p 6379 ping 2>/dev/null)" = PONG ]; }
if ! redis_up; then
  mkdir -p "$RUN/redis"
  redis-server --bind 127.0.0.1 --port 6379 --dir "$RUN/redis" --daemonize yes --save '' \
    --appendonly no --pidfile "$RUN/redis.pid" --logfile "$RUN/redis.log" </dev/null >/dev/null
  STARTED_REDIS=1
  for i in $(seq 30); do redis_up && break; sleep 0.5; done
  redis_up || { echo "Redis did not start, see $RUN/redis.log" >&2; return 1; }
fi

services_stop() {  # stops only what this shell started
  [ -n "$STARTED_REDIS" ] && redis-cli -h 127.0.0.1 -p 6379 shutdown nosave >/dev/null 2>&1
  [ -n "$STARTED_MYSQL" ] && mariadb-admin --no-defaults --socket="$RUN/mysql.sock" -uroot shutdown >/dev/null 2>&1
  return 0
}
