# CakeInit.R - sourced once by the application into a fresh R session (working directory RScript).
# It must be fast and must never fail: any error at top level would end the R process.
options(width = 10000, max.print = 1e6, digits = 10, OutDec = ".", scipen = 0, warn = 1)

# Must equal the Major.Minor version of the application assembly (checked at start-up).
CAKE.version <- "3.4"

local({
  for (pkg in c("deSolve", "minpack.lm"))
    if (!requireNamespace(pkg, quietly = TRUE))
      message("CAKE: R package '", pkg, "' is not installed; some fits will not be possible")
  for (f in c("CakeModel.R", "CakeFit.R", "CakeSummary.R"))
    tryCatch(sys.source(f, envir = globalenv()),
             error = function(e) message("CAKE: could not load ", f, ": ", conditionMessage(e)))
})
