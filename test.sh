#!/usr/bin/env bash
# 构建全部项目，在 xvfb 下用 mono 运行 xunit 测试；最后一行为 “N passed, N failed”
cd "$(dirname "$0")"
dotnet build tests/ZENLEREX.Client.Ap.Tests.csproj || exit 1
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
out=$(xvfb-run -a mono "$runner" tests/bin/Debug/net48/ZENLEREX.Client.Ap.Tests.dll 2>&1)
rc=$?
echo "$out"
echo "$out" | awk '/ Total:/ { gsub(",", ""); print $3 - $5 - $7 - $9 " passed, " $5 + $7 " failed, " $9 " skipped"; exit }'
exit $rc
