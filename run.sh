#!/usr/bin/env bash
# GRSalas web: ./run.sh start | stop | test
#   start: compila el sitio, crea la base de datos si falta y lo sirve en http://127.0.0.1:8080/
#          (fastcgi-mono-server4 en 127.0.0.1:9000 detrás de nginx)
#   test:  lo arranca, pasa las pruebas de tests/ y lo para
set -euo pipefail
cd "$(dirname "$0")"

start() {
    dotnet build src/GRSalas.Web.csproj -nologo -v q
    [ -f src/App_Data/GRSalas.db ] || sqlite3 src/App_Data/GRSalas.db < src/App_Data/GRSalas.sql
    mkdir -p run
    nohup fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 > run/fastcgi.log 2>&1 &
    echo $! > run/fastcgi.pid
    nginx -p "$PWD/" -c nginx.conf
    # La primera petición compila las páginas
    for i in $(seq 120); do
        curl -fs -o /dev/null -A curl http://127.0.0.1:8080/Login.aspx && { echo "GRSalas en http://127.0.0.1:8080/Login.aspx"; return; }
        sleep 1
    done
    echo "El sitio no responde; ver run/fastcgi.log" >&2
    return 1
}

stop() {
    [ -f run/nginx.pid ] && nginx -p "$PWD/" -c nginx.conf -s stop || true
    [ -f run/fastcgi.pid ] && kill "$(cat run/fastcgi.pid)" 2>/dev/null || true
    rm -f run/fastcgi.pid
}

case "${1:-}" in
    start) start ;;
    stop) stop ;;
    test) trap stop EXIT; start; dotnet test tests -nologo ;;
    *) echo "uso: $0 start | stop | test" >&2; exit 2 ;;
esac
