#!/bin/bash
# Sets this machine up for trying the programs: builds the stand-ins, starts Xvfb, lays out the
# sample install under /opt/bxtc, records it in the registry, registers the broker service, puts
# the sample configuration in place and (re)starts the stand-in servers. Loopback only; safe to rerun.
set -e
cd "$(dirname "$0")/.."

if [ ! -f stubs/bin/sc.exe ] || [ ! -f stubs/bin/reg.exe ] || [ ! -f stubs/bin/GlassfishStandIn.exe ]; then
    dotnet build -v q
fi

if ! xdpyinfo -display :99 >/dev/null 2>&1; then
    nohup Xvfb :99 -nolisten tcp >/tmp/xvfb.log 2>&1 &
fi

rm -rf /opt/bxtc
cp -r stubs/sample/install /opt/bxtc

mono stubs/bin/reg.exe add "HKLM\SOFTWARE\BXTC" /v Directory /d /opt/bxtc /f
mono stubs/bin/reg.exe add "HKLM\SOFTWARE\SAP\Business One Integration" /v B1iServerInstallDir /d /opt/bxtc/b1i /f

rm -f stubs/bin/services.xml
mono stubs/bin/sc.exe create BXServiceBroker obj= LocalSystem start= auto
mono stubs/bin/sc.exe start BXServiceBroker

mkdir -p /usr/share/BXTC
cp stubs/sample/BxServiceConfig.xml /usr/share/BXTC/BxServiceConfig.xml

# Stops any running copy (waiting until it is gone and its ports are free), then starts it again.
restart() {
    pkill -f "$1" || true
    while pgrep -f "$1" >/dev/null; do sleep 0.2; done
    nohup mono "stubs/bin/$@" >"/tmp/${1%.exe}.log" 2>&1 &
}
restart GlassfishStandIn.exe /opt/bxtc/glassfish3/glassfish/domains/domain1
restart BrokerAdminStandIn.exe 50231 /opt/bxtc/broker-packages

for port in 14848 50231; do
    for i in $(seq 30); do
        (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break
        [ $i = 30 ] && { echo "port $port does not answer, see /tmp/*StandIn.log" >&2; exit 1; }
        sleep 0.5
    done
done

echo "Set up: Xvfb :99, /opt/bxtc (application server domain1, Tomcat), registry keys, service BXServiceBroker (running), /usr/share/BXTC/BxServiceConfig.xml, application server stand-in on 14848/18080, broker admin stand-in on 50231. Start the programs with DISPLAY=:99 MONO_IOMAP=all PATH=\"$PWD/stubs/bin:\$PATH\"."
