# Native stand-ins: kernel32/, netapi32/ for Mono P/Invoke, sqlservr/ the SQL Server stand-in: make -f stubs/native.mk OUT=<folder of the assemblies>
D := $(dir $(lastword $(MAKEFILE_LIST)))
OUT ?= .
CC = gcc -shared -fPIC -O2 -Wall

all: $(OUT)/libkernel32.so $(OUT)/libnetapi32.so $(OUT)/libNetapi32.so $(OUT)/sqlservr

$(OUT)/libkernel32.so: $(D)kernel32/kernel32.c
	$(CC) -o $@ $<

$(OUT)/libnetapi32.so: $(D)netapi32/netapi32.c
	$(CC) -o $@ $< -lpthread

$(OUT)/libNetapi32.so: $(OUT)/libnetapi32.so
	ln -sf libnetapi32.so $@

$(OUT)/sqlservr: $(D)sqlservr/sqlservr.c
	gcc -O2 -Wall -o $@ $<
