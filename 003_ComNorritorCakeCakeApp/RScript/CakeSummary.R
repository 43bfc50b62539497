# CakeSummary.R - result statistics and the printed tables the application parses.
# Every table: a marker line, one header line, rows of space-separated tokens, then a blank line.

cakeFmt <- function(x, digits = 8) {
  s <- formatC(as.numeric(x), digits = digits, format = "g")
  s[is.na(x) & !is.nan(x)] <- "NA"; s[is.nan(x)] <- "NaN"
  gsub(" ", "", s)
}

# Prints a character matrix with aligned columns; row names (if any) left-aligned in front.
cakeTable <- function(marker, m, rn = rownames(m)) {
  force(rn)
  m <- rbind(colnames(m), m)
  if (!is.null(rn)) m <- cbind(c("", rn), m)
  w <- apply(nchar(m), 2, max)
  cat(marker, "\n", sep = "")
  for (i in seq_len(nrow(m))) {
    cells <- sprintf(ifelse(!is.null(rn) & seq_along(w) == 1, "%-*s", "%*s"), w, m[i, ])
    cat(paste(cells, collapse = " "), "\n", sep = "")
  }
  cat("\n")
}

# Time after t0 at which the positive, declining curve f falls to frac * f(t0) (Inf if never).
cakeCrossTime <- function(f, frac, t0 = 0) {
  f0 <- f(t0)
  if (!is.finite(f0) || f0 <= 0) return(NaN)
  g <- t0 + c(0, 10^seq(-4, 7, length.out = 661))
  v <- f(g) / f0 - frac
  i <- which(v <= 0)[1]
  if (is.na(i)) return(Inf)
  if (i == 1) return(0)
  uniroot(function(t) f(t) / f0 - frac, g[c(i - 1, i)], tol = 1e-12 * max(1, g[i]))$root - t0
}

# DT50/DT90 of each compartment from its own degradation kinetics.
cakeDT <- function(m, p, s) {
  dt <- function(cn) {
    if (m$ws) { k <- p[[paste0("k_", cn)]]; return(log(c(2, 10)) / k) }
    switch(m$type[[cn]],
      SFO = log(c(2, 10)) / p[[paste0("k_", cn)]],
      FOMC = p[["beta"]] * (c(2, 10)^(1 / p[["alpha"]]) - 1),
      IORE = { k <- p[[paste0("k_", cn)]]; N <- p[["N"]]; x0 <- s[[cn]]
               if (abs(N - 1) < 1e-12) log(c(2, 10)) / k else (c(2, 10)^(N - 1) - 1) / ((N - 1) * k * x0^(N - 1)) },
      { cv <- cakeKinetics(m$type[[cn]], cn, p)$curve          # DFOP, HS: numerically
        sapply(c(0.5, 0.1), function(fr) cakeCrossTime(function(t) cv(t, 1), fr)) })
  }
  t(sapply(m$comps, dt))
}

# All statistics shared by fitted and fixed (CakeNullPlot) runs.
summary.CakeFit <- function(object, cov = FALSE, ...) {
  f <- object; m <- f$model; obs <- f$obs; p <- f$par; s <- f$state
  vars <- intersect(m$comps, obs$name)
  # Free items attributed to each compartment (for the chi2 table).
  own <- ifelse(names(f$est) %in% paste0(m$comps, "_0"), sub("_0$", "", names(f$est)), m$owner[names(f$est)])
  chi <- function(sel, np) {
    o <- tapply(obs$value[sel], paste(obs$name, obs$time)[sel], mean)
    e <- tapply(f$pred[sel], paste(obs$name, obs$time)[sel], mean)
    df <- length(o) - np
    err <- if (df >= 1) 100 * sqrt(sum((e - o)^2) / (mean(o)^2 * qchisq(0.95, df))) else NA
    c(err, np, df)
  }
  chi2 <- rbind(chi(TRUE, length(f$est)), t(sapply(vars, function(v) chi(obs$name == v, sum(own == v)))))
  dimnames(chi2) <- list(c("All data", vars), c("err.min", "n.optim", "df"))
  st <- function(sel) { o <- obs$value[sel]; e <- f$pred[sel]
    c(suppressWarnings(cor(o, e))^2, 1 - sum((o - e)^2) / sum((o - mean(o))^2)) }
  stats <- rbind(st(TRUE), t(sapply(vars, function(v) st(obs$name == v))))
  dimnames(stats) <- list(c("all", vars), c("r2", "EF"))
  dt <- cakeDT(m, p, s); colnames(dt) <- c("DT50", "DT90")
  hl <- NULL
  if (!m$ws) {
    ks <- lapply(m$comps[m$type[m$comps] == "DFOP"], function(cn) c(cn, paste0(c("k1_", "k2_"), cn)))
    if (m$type[[m$root]] == "HS") ks <- c(ks, list(c(m$root, "k1", "k2")))
    if (length(ks)) hl <- matrix(log(2) / sapply(ks, function(k) c(p[[k[2]]], p[[k[3]]])), ncol = 2, byrow = TRUE,
                                 dimnames = list(sapply(ks, `[`, 1), c("k1.DT50", "k2.DT50")))
  }
  ws <- NULL
  if (m$ws) {
    # DisT of each phase curve (sediment measured from its maximum) and DT of the total.
    curve <- function(cols) function(t) rowSums(cakeSimulate(m, p, s, t)[, cols, drop = FALSE])
    cW <- curve(m$W); cS <- curve(m$S); cT <- curve(c(m$W, m$S))
    g <- c(0, 10^seq(-4, 7, length.out = 661)); sv <- cS(g); i <- which.max(sv)
    tmax <- if (i > 1 && i < length(g)) optimize(cS, g[c(i - 1, i + 1)], maximum = TRUE)$maximum else g[i]
    dS <- if (i == length(g)) c(Inf, Inf) else sapply(c(0.5, 0.1), function(fr) cakeCrossTime(cS, fr, tmax))
    ws <- rbind(sapply(c(0.5, 0.1), function(fr) cakeCrossTime(cW, fr)), dS,
                sapply(c(0.5, 0.1), function(fr) cakeCrossTime(cT, fr)))
    dimnames(ws) <- list(c(m$W, m$S, "Total"), c("DT50", "DT90"))
  }
  rootType <- if (m$ws) "WS" else m$type[[m$root]]
  data <- data.frame(time = obs$time, variable = obs$name, observed = obs$value, err = f$sigma,
                     predicted = f$pred, residual = obs$value - f$pred)
  structure(list(fit = f, cov = cov, chi2 = chi2, stats = stats, dt = dt, hl = hl, ws = ws,
                 iore = if (rootType == "IORE") dt[m$root, 2] / log2(10),
                 fomc = if (rootType == "FOMC") dt[m$root, 2] / 3.32, data = data),
            class = "summary.CakeFit")
}

print.summary.CakeFit <- function(x, ...) {
  f <- x$fit; dtf <- function(v) ifelse(is.finite(v) | is.nan(v), cakeFmt(v), "Inf")
  if (length(f$est)) {
    tab <- cbind(cakeFmt(f$est), cakeFmt(f$se), cakeFmt(f$tvalue, 4), cakeFmt(f$pvalue, 4), matrix(cakeFmt(f$ci), ncol = 4))
    dimnames(tab) <- list(names(f$est), c("Estimate", "Std.Error", "t.value", "Pr.t", "Lower90", "Upper90", "Lower95", "Upper95"))
    cakeTable("Optimised parameters:", tab)
    if (x$cov) cakeTable("Parameter correlation:", matrix(cakeFmt(f$cor, 6), nrow(f$cor), dimnames = dimnames(f$cor)))
  }
  cat("Residual standard error: ", cakeFmt(f$rse), " on ", f$df, " degrees of freedom\n", sep = "")
  # With an active penalty this is the penalised cost (the report then calls it "Fit Cost (penalised)").
  cat("Sum of squared residuals:", cakeFmt(f$wssr + sum(f$penalties^2)), "\n\n")
  ch <- x$chi2
  cakeTable("Chi2 error levels in percent:", matrix(c(cakeFmt(ch[, 1], 6), ch[, 2:3]), nrow(ch), dimnames = dimnames(ch)))
  cakeTable("Estimated disappearance times:", matrix(dtf(x$dt), ncol = 2, dimnames = dimnames(x$dt)))
  if (!is.null(x$hl)) cakeTable("Half Lives for Extra k values:", matrix(dtf(x$hl), ncol = 2, dimnames = dimnames(x$hl)))
  if (!is.null(x$ws)) cakeTable("Additional DT values for WS:", matrix(dtf(x$ws), ncol = 2, dimnames = dimnames(x$ws)))
  if (!is.null(x$iore)) cat("Representative Half Life for IORE:", dtf(x$iore), "\n\n")
  if (!is.null(x$fomc)) cat("Back-calculated Half Life for FOMC:", dtf(x$fomc), "\n\n")
  cakeTable("Additional Stats:", matrix(cakeFmt(x$stats, 6), ncol = 2, dimnames = dimnames(x$stats)))
  pen <- f$penalties[f$penalties > 0]
  if (length(pen)) cakeTable("Penalties:", matrix(cakeFmt(pen), ncol = 1, dimnames = list(names(pen), "penalty")))
  d <- x$data
  cakeTable("Data:", cbind(time = cakeFmt(d$time), variable = d$variable, observed = cakeFmt(d$observed),
                           err = cakeFmt(d$err, 6), predicted = cakeFmt(d$predicted), residual = cakeFmt(d$residual)), rn = NULL)
  flush(stdout()); invisible(x)
}

# Model curves of all compartments on a grid of 101 times from 0 to the last observation.
CakeDoPlot <- function(fit) {
  tmax <- max(fit$obs$time)
  tg <- if (tmax > 0) seq(0, tmax, length.out = 101) else 0
  sim <- cakeSimulate(fit$model, fit$par, fit$state, tg, fit$problem$atol)
  # One extra curve per metabolite, <M>_DT1000: the metabolite with a DT50 of 1000 (its k, or k2
  # if DFOP) and the fitted formation fractions; such columns enable the extra metabolite curves.
  for (cn in if (fit$model$ws) character() else fit$model$comps[-1]) {
    p <- fit$par; p[[paste0(if (fit$model$type[[cn]] == "DFOP") "k2_" else "k_", cn)]] <- log(2) / 1000
    x <- cakeSimulate(fit$model, p, fit$state, tg, fit$problem$atol)[, cn, drop = FALSE]
    colnames(x) <- paste0(cn, "_DT1000")
    if (all(is.finite(x))) sim <- cbind(sim, x)
  }
  tab <- cbind(time = cakeFmt(tg), matrix(cakeFmt(sim), nrow(sim), dimnames = list(NULL, colnames(sim))))
  cat("<PLOT MODEL START>\n")
  w <- apply(nchar(rbind(colnames(tab), tab)), 2, max); rn <- as.character(seq_along(tg)); wr <- max(nchar(rn))
  cat(strrep(" ", wr), " ", paste(sprintf("%*s", w, colnames(tab)), collapse = " "), "\n", sep = "")
  for (i in seq_along(tg)) cat(sprintf("%-*s", wr, rn[i]), " ", paste(sprintf("%*s", w, tab[i, ]), collapse = " "), "\n", sep = "")
  cat("<PLOT MODEL END>\n"); flush(stdout())
  invisible(NULL)
}

# Fully fixed model: no fitting, just the statistics, Data table and curves for the given values.
CakeNullPlot <- function(model, parms.ini, state.ini, observed, atol = 1e-8) {
  pr <- cakeProblem(model, observed, parms.ini, state.ini, fixed_parms = names(parms.ini),
                    fixed_initials = names(state.ini), atol = atol)
  fit <- cakeFitObject(pr, setNames(numeric(), character()), rep(1, nrow(pr$obs)), rep(1, nrow(pr$obs)), "None")
  print(summary(fit, cov = TRUE))
  CakeDoPlot(fit)
}
