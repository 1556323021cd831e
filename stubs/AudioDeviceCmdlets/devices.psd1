# Data of the AudioDeviceCmdlets stand-in: the audio devices it reports in place of the machine's.
@{
    Devices = @(
        @{ Type = 'Playback'; Name = 'Speakers (High Definition Audio Device)'; ID = '{0.0.0.00000000}.{5d4c0b61-0001}'
           Device = 'High Definition Audio Device'; Default = $true; DefaultCommunication = $true }
        @{ Type = 'Playback'; Name = 'Headphones (USB Audio Device)'; ID = '{0.0.0.00000000}.{5d4c0b61-0002}'
           Device = 'USB Audio Device'; Default = $false; DefaultCommunication = $false }
        @{ Type = 'Recording'; Name = 'Microphone (High Definition Audio Device)'; ID = '{0.0.1.00000000}.{5d4c0b61-0003}'
           Device = 'High Definition Audio Device'; Default = $true; DefaultCommunication = $true }
    )
}
