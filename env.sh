# Installs what the build, the tests and the start need, builds the native and service stand-ins,
# and starts Azurite and the orders-service stand-in on 127.0.0.1 (stopped by process id on exit).
# Sourced by test.sh and start.sh.
if ! command -v mono >/dev/null; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null
fi
[ -x node_modules/.bin/azurite-blob ] || npm ci --no-audit --no-fund --silent
gcc -shared -fPIC -O2 -o stubs/kernel32/libkernel32.so stubs/kernel32/kernel32.c
dotnet build stubs/OrdersService -nologo -v q >/dev/null

export MONO_ENV_OPTIONS=--debug
export PRIVIVEL_SERVICE_URL=http://127.0.0.1:5080
export PRIVIVEL_STORAGE_CONNECTION=UseDevelopmentStorage=true
export ORDERS_SERVICE_HOME="$PWD/stubs/OrdersService"
export ORDERS_SERVICE_DATA="$PWD/.run/orders"
rm -rf .run && mkdir -p .run/azurite "$ORDERS_SERVICE_DATA"

node node_modules/.bin/azurite-blob --blobHost 127.0.0.1 --blobPort 10000 --location .run/azurite \
    --skipApiVersionCheck --disableTelemetry --silent &
AZURITE_PID=$!
trap 'kill $AZURITE_PID ${SERVICE_PID:-} 2>/dev/null' EXIT
until (echo > /dev/tcp/127.0.0.1/10000) 2>/dev/null; do sleep 0.5; done
dotnet stubs/OrdersService/bin/Debug/net10.0/OrdersService.dll > .run/orders-service.log 2>&1 &
SERVICE_PID=$!
until (echo > /dev/tcp/127.0.0.1/5080) 2>/dev/null; do
    kill -0 $SERVICE_PID 2>/dev/null || { cat .run/orders-service.log; exit 1; }
    sleep 0.5
done
