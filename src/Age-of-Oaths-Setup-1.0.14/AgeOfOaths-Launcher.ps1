# Stand-in for the game Age of Oaths, which this setup does not hold.
Write-Output "Age of Oaths wurde aus $PSScriptRoot gestartet."
