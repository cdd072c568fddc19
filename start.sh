#!/bin/bash
# 启动站点: ./start.sh (build, then start the stand-ins, fastcgi-mono-server4 and nginx on 127.0.0.1)
# 停止站点: ./start.sh stop (by the process ids recorded in run/)
cd "$(dirname "$0")"
ROOT="$PWD"
RUN="$ROOT/run"
mkdir -p "$RUN/tmp"

stop() {
    for f in "$RUN"/*.pid; do
        [ -f "$f" ] || continue
        pid=$(cat "$f")
        [ -n "$pid" ] && kill "$pid" 2>/dev/null
        rm -f "$f"
    done
}

wait_port() { # port, name: the process recorded in run/<name>.pid listens on the port
    for i in $(seq 1 120); do
        kill -0 "$(cat "$RUN/$2.pid")" 2>/dev/null || break
        (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null && return 0
        sleep 0.5
    done
    echo "$2 did not start on port $1 (see run/$2.log)" >&2
    return 1
}

if [ "$1" = "stop" ]; then stop; exit 0; fi
stop

dotnet build "$ROOT/Site.csproj" -nologo -v q || exit 1
dotnet build "$ROOT/stubs/SqlServer/SqlServer.csproj" -nologo -v q || exit 1
dotnet build "$ROOT/stubs/QZone/QZone.csproj" -nologo -v q || exit 1
dotnet build "$ROOT/stubs/SMSGateway/SMSGateway.csproj" -nologo -v q || exit 1

# SQL Server stand-in (stubs/SqlServer) on 127.0.0.1:14330, database built from site/App_Data/PrilaRioSqlDb.sql
dotnet "$ROOT/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" 14330 "$ROOT/site/App_Data/PrilaRioSqlDb.db" \
    "$ROOT/site/App_Data/PrilaRioSqlDb.sql" > "$RUN/sqlserver.log" 2>&1 &
echo $! > "$RUN/sqlserver.pid"
wait_port 14330 sqlserver || exit 1

# QQ QZone OAuth stand-in (stubs/QZone) on 127.0.0.1:8091, where the Qzone.OAuth.* appSettings point
dotnet "$ROOT/stubs/QZone/bin/Debug/net10.0/QZone.dll" 8091 > "$RUN/qzone.log" 2>&1 &
echo $! > "$RUN/qzone.pid"
wait_port 8091 qzone || exit 1

# SMS gateway stand-in (stubs/SMSGateway) on 127.0.0.1:8092, for /Tools/SMSReceiver's posturl
dotnet "$ROOT/stubs/SMSGateway/bin/Debug/net10.0/SMSGateway.dll" 8092 > "$RUN/smsgateway.log" 2>&1 &
echo $! > "$RUN/smsgateway.pid"
wait_port 8092 smsgateway || exit 1

# FastCGI server (Mono) for the web root site/; MONO_IOMAP lets the code's Windows paths ("\\" as separator,
# e.g. the QQ sign-in's /o/{userid}\{n} folders) stand as they are
export MONO_IOMAP=all
fastcgi-mono-server4 /applications=/:"$ROOT/site" /socket=tcp:127.0.0.1:9000 \
    > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
wait_port 9000 fastcgi || exit 1

# nginx on 127.0.0.1:8080 and :80 (the code's absolute links have no port); its workers run as the user who starts
# the site, so they can read what the site writes (Mono writes some files mode 0600)
nginx -p "$ROOT/" -c "$ROOT/conf/nginx.conf" -e "$RUN/nginx-error.log" -g "daemon off; user $(id -un) $(id -gn);" \
    > "$RUN/nginx.log" 2>&1 &
echo $! > "$RUN/nginx.pid"
wait_port 8080 nginx || exit 1

echo "Site started: http://zz.portal.example:8080/ (curl --resolve zz.portal.example:8080:127.0.0.1 ...)"
