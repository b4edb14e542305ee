& (Join-Path $PSScriptRoot 'AgeOfOaths-Launcher.ps1')
