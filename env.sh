# Installs what the build, the tests and the start need, and builds the native stand-in.
# Sourced by test.sh and start.sh.
if ! command -v mono >/dev/null; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null
fi
gcc -shared -fPIC -O2 -o stubs/kernel32/libkernel32.so stubs/kernel32/kernel32.c
export MONO_ENV_OPTIONS=--debug
