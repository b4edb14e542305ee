param([string]$Preview)
$ErrorActionPreference = 'Stop'
$target = if ($Preview) { $Preview } else { Join-Path ([Environment]::GetFolderPath('LocalApplicationData')) 'AgeOfOaths' }
New-Item -ItemType Directory -Force -Path $target | Out-Null
Copy-Item (Join-Path $PSScriptRoot 'AgeOfOaths-Launcher.ps1'), (Join-Path $PSScriptRoot 'Boot-AgeOfOaths.ps1') $target
Write-Output "Age of Oaths wurde in $target installiert."
