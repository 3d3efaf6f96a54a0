@echo off
rem Applies this actgui package. Run as administrator; needs PowerShell 7 (pwsh).
pwsh -ExecutionPolicy Bypass -File "%~dp0install.ps1"
exit /b %ERRORLEVEL%
