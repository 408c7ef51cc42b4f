MCS = mcs -sdk:4.8
STUBS = $(CURDIR)/bin/stubs
LIBRARIES = utopiat.Host Produire.CoreLibrary Produire.SystemInfo Produire.WinControl utopiat.Control Produire.Crypto Produire.File Produire.Data.Base
SCRIPTS = NVDALogViewerEX.rdrx NVDALogViewerEX1.rdrx NVDALogViewerEX2.rdrx NVDALogViewerEX3.rdrx
EXE = bin/NVDALogViewerEX.exe
NUNIT = /usr/lib/cli/nunit.framework-2.6.3/nunit.framework.dll
MONO_RUN = MONO_PATH=$(STUBS) xvfb-run -a

all: $(EXE)

$(STUBS)/Produire.Core.dll: stubs/Core.cs
	mkdir -p $(STUBS)
	$(MCS) -target:library -out:$@ $<

$(STUBS)/%.dll: stubs/Library.cs
	mkdir -p $(STUBS)
	$(MCS) -target:library -out:$@ $<

bin/NVDALogViewerEX.PApplication.resources: src/PApplication.resx $(STUBS)/Produire.Core.dll $(LIBRARIES:%=$(STUBS)/%.dll)
	cd src && resgen PApplication.resx ../$@

$(EXE): src/MainClass.cs bin/NVDALogViewerEX.PApplication.resources $(SCRIPTS:%=src/%)
	$(MCS) -target:winexe -out:$@ -r:System.Windows.Forms.dll -r:$(STUBS)/Produire.Core.dll \
		-resource:bin/NVDALogViewerEX.PApplication.resources \
		$(foreach s,$(SCRIPTS),-resource:src/$(s),NVDALogViewerEX.$(s)) src/MainClass.cs

bin/Tests.dll: tests/MainClassTests.cs $(EXE)
	$(MCS) -target:library -out:$@ -r:$(NUNIT) $<

test: bin/Tests.dll
	cd bin && $(MONO_RUN) nunit-console -noresult Tests.dll

run: $(EXE)
	$(MONO_RUN) mono $(EXE) $(ARGS)

.PHONY: all test run
