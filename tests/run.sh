#!/bin/bash
# 装上缺少的包, 构建, 启动测试库, 在 Mono 和 Xvfb 下运行测试.
set -e
cd "$(dirname "$0")/.."
Missing=""
for Package in mono-devel libmono-system-windows-forms4.0-cil xvfb xauth postgresql; do
	dpkg -s $Package >/dev/null 2>&1 || Missing="$Missing $Package"
done
if [ -n "$Missing" ]; then
	apt-get update
	DEBIAN_FRONTEND=noninteractive apt-get install -y $Missing
fi
dotnet build tests/Mordor.Tests.csproj
dotnet build example/Example.csproj
export Mordor_ConnectionString=$(bash stubs/postgres.sh)
Packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
# 测试若停在 MessageBox 上, 到时即失败.
timeout 900 xvfb-run -a mono "$Packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Mordor.Tests.dll
