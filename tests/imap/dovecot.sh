#!/usr/bin/env bash
# The local IMAP server for the tests and for trying the IMAP upload modes by hand: dovecot (Debian package
# dovecot-imapd) with this folder's configuration and users, run in a folder of its own by an unprivileged user
# (dovecot's own user when started as root). Its certificate is for localhost, from a CA made for this one server:
# the CA's key is thrown away once the certificate is signed, and the CA is trusted in Mono's user store only while
# the server runs.
#   dovecot.sh start FOLDER [SSL_PORT [PLAIN_PORT]]   (10993 and 10143 by default; prints the WELNELIX_IMAP_REDIRECT value)
#   dovecot.sh stop FOLDER
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
dir=$(mkdir -p "$2" && cd "$2" && pwd)
trust=${XDG_CONFIG_HOME:-$HOME/.config}/.mono/new-certs/Trust
case "$1" in
start)
    ssl_port=${3:-10993}
    plain_port=${4:-10143}
    mkdir -p "$dir/run" "$dir/state" "$dir/mail" "$trust"
    openssl req -x509 -newkey rsa:2048 -nodes -keyout "$dir/ca.key" -out "$dir/ca.pem" -days 2 \
        -subj "/CN=WelneLix test CA $(basename "$dir")" -addext "basicConstraints=critical,CA:TRUE" \
        -addext "keyUsage=critical,keyCertSign" 2>/dev/null
    openssl req -newkey rsa:2048 -nodes -keyout "$dir/server.key" -out "$dir/server.csr" -subj "/CN=localhost" 2>/dev/null
    printf 'subjectAltName=DNS:localhost\nextendedKeyUsage=serverAuth\n' > "$dir/server.ext"
    openssl x509 -req -in "$dir/server.csr" -CA "$dir/ca.pem" -CAkey "$dir/ca.key" -CAcreateserial -days 2 \
        -extfile "$dir/server.ext" -out "$dir/server.pem" 2>/dev/null
    rm -f "$dir/ca.key" "$dir/server.csr" "$dir/server.ext" "$dir/ca.srl"
    cp "$dir/ca.pem" "$trust/$(openssl x509 -hash -noout -in "$dir/ca.pem").0"
    user=$(id -un)
    run=()
    if [ "$(id -u)" = 0 ]; then
        user=dovecot
        run=(setpriv --reuid=dovecot --regid=dovecot --clear-groups)
    fi
    sed -e "s|@DIR@|$dir|g" -e "s|@USER@|$user|g" -e "s|@GROUP@|$(id -gn "$user")|g" -e "s|@UID@|$(id -u "$user")|g" \
        -e "s|@SSL_PORT@|$ssl_port|g" -e "s|@PLAIN_PORT@|$plain_port|g" "$here/dovecot.conf" > "$dir/dovecot.conf"
    grep -v '^#' "$here/users" > "$dir/users"
    : > "$dir/dovecot.log"
    chown -R "$user" "$dir"
    "${run[@]}" dovecot -c "$dir/dovecot.conf" < /dev/null >> "$dir/dovecot.log" 2>&1
    for _ in $(seq 100); do
        if (exec 3<>"/dev/tcp/127.0.0.1/$ssl_port") 2>/dev/null && (exec 3<>"/dev/tcp/127.0.0.1/$plain_port") 2>/dev/null; then
            echo "localhost:$ssl_port"
            exit 0
        fi
        sleep 0.1
    done
    echo "dovecot did not start; see $dir/dovecot.log" >&2
    exit 1
    ;;
stop)
    pid=$(cat "$dir/run/master.pid")
    kill "$pid"
    while kill -0 "$pid" 2>/dev/null; do sleep 0.1; done
    rm -f "$trust/$(openssl x509 -hash -noout -in "$dir/ca.pem").0"
    ;;
esac
