#!/usr/bin/env bash
# Builds the whole solution and runs every test: the net48 tests with xunit.console.exe under
# Mono and Xvfb, the net10.0 tests with dotnet test. Ends with one line "N passed, N failed".
set -u
cd "$(dirname "$0")"
export MONO_IOMAP=all
# The compact spectrometers' network discovery asks this machine only.
export THORLABS_ETHERNET_DISCOVERY_ADDRESS=127.0.0.1
results=tests/results
rm -rf "$results"; mkdir -p "$results"

dotnet build Program.sln -c Release -nologo -v quiet || { echo "0 passed, 1 failed"; exit 1; }

runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
xvfb-run -a mono "$runner" tests/Program.Tests/bin/Release/net48/Program.Tests.dll \
    -noshadow -xml "$results/net48.xml"
dotnet test tests/Service.Tests/Service.Tests.csproj -c Release --no-build -nologo \
    --logger "trx;LogFileName=net10.trx" --results-directory "$results"

python3 - "$results" <<'PY'
import sys, glob, xml.etree.ElementTree as ET
passed = failed = 0
for f in glob.glob(sys.argv[1] + '/*.xml'):
    for a in ET.parse(f).getroot().iter('assembly'):
        passed += int(a.get('passed', 0)); failed += int(a.get('failed', 0)) + int(a.get('errors', 0))
for f in glob.glob(sys.argv[1] + '/*.trx'):
    for c in ET.parse(f).getroot().iter('{http://microsoft.com/schemas/VisualStudio/TeamTest/2010}Counters'):
        passed += int(c.get('passed', 0)); failed += int(c.get('failed', 0)) + int(c.get('error', 0))
# A suite that wrote no results counts as one failure.
if not glob.glob(sys.argv[1] + '/*.xml'):
    failed += 1
if not glob.glob(sys.argv[1] + '/*.trx'):
    failed += 1
print(f"{passed} passed, {failed} failed")
sys.exit(1 if failed else 0)
PY
