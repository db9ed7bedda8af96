# `make test` builds the three parts, the stand-ins and the tests, then runs the tests under Mono;
# `make console` starts the console sample on the stand-ins, with the bench in BENCH.
CONFIG = Debug
STANDINS = out/standins
TESTS_BIN = tests/ZenlaVio.Tests/bin/$(CONFIG)/net48
CONSOLE_BIN = ScanControlConsoleSample/bin/$(CONFIG)/net48
BENCH ?= $(CURDIR)/stubs/bench
NUGET = $(shell dotnet nuget locals global-packages -l | sed 's/^[^:]*: *//')
MONO_RUN = MONO_IOMAP=all xvfb-run -a -s "-screen 0 1024x768x24" mono

.PHONY: build test console

build:
	mkdir -p $(STANDINS)
	gcc -shared -fPIC -pthread -O2 -o $(STANDINS)/libscanner_standin.so stubs/native/scanner_standin.c
	dotnet build stubs/PresentationFramework/PresentationFramework.csproj -c $(CONFIG) -o $(STANDINS)
	dotnet build ZenlaVio.sln -c $(CONFIG)
	for dir in $(TESTS_BIN) $(CONSOLE_BIN); do \
		cp $(STANDINS)/libscanner_standin.so $(STANDINS)/PresentationFramework.dll stubs/ZenlaVio.dll.config $$dir/ || exit 1; \
	done

test: build
	cd $(TESTS_BIN) && $(MONO_RUN) $(NUGET)xunit.runner.console/2.9.3/tools/net48/xunit.console.exe ZenlaVio.Tests.dll -noshadow

console: build
	cd $(CONSOLE_BIN) && SCANNER_BENCH="$(BENCH)" $(MONO_RUN) ScanControlConsoleSample.exe
