#!/usr/bin/env bash
# Builds the solution and runs the xunit tests under Mono (with a virtual display for the config tool's forms).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build QuariRo.sln -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
status=0
xvfb-run -a mono "$runner" tests/bin/Debug/QuariRo.Tests.dll -xml tests/bin/results.xml || status=$?
python3 - <<'PY'
import xml.etree.ElementTree as E
a = E.parse("tests/bin/results.xml").getroot().find("assembly")
print(f"{int(a.get('passed'))} passed, {int(a.get('failed')) + int(a.get('errors', 0))} failed, {a.get('skipped')} skipped")
PY
exit $status
