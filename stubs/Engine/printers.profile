# Printer profiles of the engine stand-in: one [section] per printer type (a name from
# Telnedex/PrinterTypes.cs). "set <type>:<key>" answers a key; "vardata <var> -modes",
# "vardata <var> -default" and "getPossibleValuesList <var> length" answer <var>.modes,
# <var>.default and <var>.values of the current type. Lengths in inches, the envelope as width
# depth height, the build limit as origin width depth.

[global]
stlUnits.modes = AutoDetect {Auto detect} English {Inches} Metric {Millimeters}

[hana]
name = Printer A
envelope = 8 6 6
buildLimit = 0 8 6
packGutterX = 0.25
packGutterY = 0.25
timeEstFactor = 1.0
sliceHeight.values = 0.010
sliceHeight.default = 0.010
supportType.modes = basic {Basic} sparse {Sparse}
supportType.default = basic
partInteriorStyle.modes = solid {Solid} sparse {Low density} semisparse {High density}
partInteriorStyle.default = sparse
modelMaterials = ABS
supportMaterials = SR10
modelTips = T10
supportTips = T10

[kona]
name = Printer B
envelope = 10 10 12
buildLimit = 0 10 10
packGutterX = 0.2
packGutterY = 0.2
timeEstFactor = 1.1
sliceHeight.values = 0.007 0.010 0.013
sliceHeight.default = 0.010
supportType.modes = basic {Basic} sparse {Sparse} surround {Surround}
supportType.default = sparse
partInteriorStyle.modes = solid {Solid} sparse {Low density} semisparse {High density}
partInteriorStyle.default = solid
modelMaterials = ABS ASA
supportMaterials = SR10 SR20
modelTips = T10 T12
supportTips = T10 T12

[lffs]
name = Printer C
envelope = 36 24 36
buildLimit = 0 36 24
buildLimitSmall = 0 24 18
packGutterX = 0.5
packGutterY = 0.5
timeEstFactor = 1.3
sliceHeight.values = 0.005 0.007 0.010 0.013
sliceHeight.default = 0.010
supportType.modes = basic {Basic} breakaway {Breakaway} sparse {Sparse}
supportType.default = basic
partInteriorStyle.modes = solid {Solid} sparse {Low density} doublesparse {Double dense}
partInteriorStyle.default = solid
modelMaterials = ABS PC PEI
supportMaterials = SR10 SR100
modelTips = T12 T16 T20
supportTips = T12 T16

[200mc]
name = Printer D
envelope = 8 8 12
buildLimit = 0 8 8
packGutterX = 0.25
packGutterY = 0.25
timeEstFactor = 1.0
sliceHeight.values = 0.007 0.010 0.013
sliceHeight.default = 0.010
supportType.modes = basic {Basic} sparse {Sparse} breakaway {Breakaway}
supportType.default = basic
partInteriorStyle.modes = solid {Solid} sparse {Low density} semisparse {High density}
partInteriorStyle.default = solid
modelMaterials = ABS ASA
supportMaterials = SR10 SR30
modelTips = T10 T12
supportTips = T10 T12

[solo]
name = Printer E
envelope = 5 5 5
buildLimit = 0 5 5
packGutterX = 0.2
packGutterY = 0.2
timeEstFactor = 1.0
sliceHeight.values = 0.007
sliceHeight.default = 0.007
supportType.modes = basic {Basic}
supportType.default = basic
partInteriorStyle.modes = solid {Solid} sparse {Low density}
partInteriorStyle.default = sparse
modelMaterials = ABS
supportMaterials = SR30
modelTips = T10
supportTips = T10
