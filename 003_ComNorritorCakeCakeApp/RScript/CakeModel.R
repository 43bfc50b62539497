# CakeModel.R - model definition and simulation.
# A model is built from named compartment specs, the first being the root (parent):
#   CakeModel(Parent=list(type="SFO", to="A1", sink=TRUE), A1=list(type="SFO", sink=TRUE))
# Water-sediment roots arrive as two SFO compartments with `phase` ("water"/"sediment").

# Names of a compartment's kinetic parameters, as the application sends them.
cakeKinNames <- function(type, cn) switch(type,
  SFO = paste0("k_", cn), FOMC = c("alpha", "beta"), DFOP = paste0(c("k1_", "k2_", "g_"), cn),
  HS = c("k1", "k2", "tb"), IORE = c(paste0("k_", cn), "N"),
  stop("unknown model type '", type, "' for compartment ", cn))

CakeModel <- function(...) {
  spec <- list(...)
  comps <- names(spec)
  if (!length(spec) || is.null(comps) || any(comps == "")) stop("CakeModel: compartments must be named")
  root <- comps[1]
  m <- list(comps = comps, root = root, ws = !is.null(spec[[1]]$phase),
            type = character(), pnames = character(), owner = character(), flows = list())
  own <- function(p, cn) m$owner[p] <<- cn
  if (m$ws) {
    # Water-sediment: a parent-only topology of two exchanging SFO phases.
    ph <- vapply(spec, function(s) if (is.null(s$phase)) "" else s$phase, "")
    if (length(comps) != 2 || !setequal(ph, c("water", "sediment")) || any(!sapply(spec, function(s) is.null(s$to))))
      stop("CakeModel: water-sediment models are supported for a parent with its two phases only")
    W <- comps[ph == "water"]; S <- comps[ph == "sediment"]
    m$W <- W; m$S <- S; m$type[comps] <- "SFO"
    beta <- spec[[W]]$beta
    m$mod <- !is.null(beta)
    if (m$mod) {
      if (!is.numeric(beta) || !is.finite(beta)) stop("CakeModel: beta must be a finite number")
      m$beta <- beta
      m$pnames <- c(paste0("k_", c(W, S)), "alpha_Parent_S")
      own(m$pnames, c(W, S, S))
    } else {
      m$pnames <- c(paste0("k_", c(W, S)), paste0("alpha_", W, "_to_", S), paste0("alpha_", S, "_to_", W))
      own(m$pnames, c(W, S, W, S))
    }
    return(structure(m, class = "CakeModel"))
  }
  for (cn in comps) {
    s <- spec[[cn]]
    type <- if (is.null(s$type) || s$type == "Standard") "SFO" else s$type
    if (cn != root && !type %in% c("SFO", "DFOP")) stop("CakeModel: metabolite ", cn, " must be SFO or DFOP, not ", type)
    m$type[cn] <- type
    kn <- cakeKinNames(type, cn); m$pnames <- c(m$pnames, kn); own(kn, cn)
    to <- as.character(unlist(s$to))
    if (length(to)) {
      if (!all(to %in% comps)) stop("CakeModel: unknown metabolite in to= of ", cn)
      if (root %in% to) stop("CakeModel: the root compartment cannot be a metabolite")
      sink <- if (is.null(s$sink)) TRUE else isTRUE(s$sink)
      fn <- paste0("f_", cn, "_to_", to)
      # Without a sink the last metabolite takes the rest (1 - sum of the others), not a parameter.
      explicit <- if (sink) fn else fn[-length(fn)]
      m$flows[[cn]] <- list(to = to, fnames = fn, sink = sink, explicit = explicit)
      m$pnames <- c(m$pnames, explicit); own(explicit, to[seq_along(explicit)])
    }
  }
  structure(m, class = "CakeModel")
}

# Stable DFOP time-dependent rate k(t); exponentials are scaled by the slower rate.
cakeDfopK <- function(t, k1, k2, g) {
  km <- min(k1, k2); e1 <- g * exp(-(k1 - km) * t); e2 <- (1 - g) * exp(-(k2 - km) * t)
  (k1 * e1 + k2 * e2) / (e1 + e2)
}

# Kinetics of one compartment: rate(t, x) = degradation rate, curve(t, x0) = closed form
# decline (used for the root and for DT values).
cakeKinetics <- function(type, cn, p) {
  v <- function(n) unname(p[[n]])
  switch(type,
    SFO = { k <- v(paste0("k_", cn))
      list(rate = function(t, x) k * x, curve = function(t, x0) x0 * exp(-k * t)) },
    FOMC = { a <- v("alpha"); b <- v("beta")
      list(rate = function(t, x) a / (b + t) * x, curve = function(t, x0) x0 * (1 + t / b)^(-a)) },
    DFOP = { k1 <- v(paste0("k1_", cn)); k2 <- v(paste0("k2_", cn)); g <- v(paste0("g_", cn))
      list(rate = function(t, x) cakeDfopK(t, k1, k2, g) * x,
           curve = function(t, x0) x0 * (g * exp(-k1 * t) + (1 - g) * exp(-k2 * t))) },
    HS = { k1 <- v("k1"); k2 <- v("k2"); tb <- v("tb")
      list(rate = function(t, x) ifelse(t <= tb, k1, k2) * x,
           curve = function(t, x0) x0 * ifelse(t <= tb, exp(-k1 * t), exp(-k1 * tb - k2 * (t - tb)))) },
    IORE = { k <- v(paste0("k_", cn)); N <- v("N")
      list(rate = function(t, x) k * pmax(x, 0)^N,
           curve = function(t, x0) if (abs(N - 1) < 1e-12) x0 * exp(-k * t)
                                   else pmax(x0^(1 - N) - (1 - N) * k * t, 0)^(1 / (1 - N))) })
}

# Flow-fraction matrix F[from, to] including implicit fractions.
cakeFlowMatrix <- function(m, p) {
  F <- matrix(0, length(m$comps), length(m$comps), dimnames = list(m$comps, m$comps))
  for (cn in names(m$flows)) {
    fl <- m$flows[[cn]]
    f <- unname(p[fl$explicit])
    if (!fl$sink) f <- c(f, 1 - sum(f))
    F[cn, fl$to] <- f
  }
  F
}

# Solution of the linear 2x2 system y' = A y at times t (closed form, also for equal eigenvalues).
cakeLin2 <- function(A, y0, t) {
  tr <- A[1, 1] + A[2, 2]; d <- (A[1, 1] - A[2, 2])^2 + 4 * A[1, 2] * A[2, 1]
  sq <- sqrt(as.complex(d)); Ay <- drop(A %*% y0)
  if (Mod(sq) < 1e-9 * max(1, abs(tr))) {
    l <- tr / 2; res <- exp(l * t) * (outer(rep(1, length(t)), y0) + outer(t, Ay - l * y0))
  } else {
    l1 <- (tr + sq) / 2; l2 <- (tr - sq) / 2
    res <- (outer(exp(l1 * t), Ay - l2 * y0) - outer(exp(l2 * t), Ay - l1 * y0)) / (l1 - l2)
  }
  Re(res)
}

# Water-sediment rates: list(kW, kS, aWS, aSW).
cakeWsRates <- function(m, p) {
  kW <- p[[paste0("k_", m$W)]]; kS <- p[[paste0("k_", m$S)]]
  if (m$mod) { aSW <- p[["alpha_Parent_S"]]; aWS <- m$beta * aSW }
  else { aWS <- p[[paste0("alpha_", m$W, "_to_", m$S)]]; aSW <- p[[paste0("alpha_", m$S, "_to_", m$W)]] }
  c(kW = kW, kS = kS, aWS = aWS, aSW = aSW)
}

# Integrate with lsoda, restarting at break points (rate discontinuities such as HS tb).
cakeOde <- function(y0, tt, func, atol, brk = numeric()) {
  brk <- brk[brk > tt[1] & brk < tt[length(tt)]]
  run <- function(y, tm) {
    out <- tryCatch(suppressWarnings(deSolve::lsoda(y, tm, func, NULL, atol = atol, rtol = 1e-10)),
                    error = function(e) NULL)
    if (is.null(out) || nrow(out) != length(tm)) return(matrix(NaN, length(tm), length(y)))
    out[, -1, drop = FALSE]
  }
  if (length(tt) < 2) return(matrix(y0, 1))
  if (!length(brk)) return(run(y0, tt))
  a <- c(tt[tt < brk[1]], brk[1]); r1 <- run(y0, a)
  rest <- tt[tt > brk[1]]
  r2 <- cakeOde(r1[nrow(r1), ], c(brk[1], rest), func, atol, brk[-1])[-1, , drop = FALSE]
  rbind(r1[a %in% tt, , drop = FALSE], r2)
}

# Simulate all compartments at sorted, non-negative times (t = 0 is the start).
# p: all kinetic parameters, s: all initial amounts. Returns a matrix [times, compartments].
cakeSimulate <- function(m, p, s, times, atol = 1e-8) {
  out <- matrix(NaN, length(times), length(m$comps), dimnames = list(NULL, m$comps))
  if (m$ws) {
    r <- cakeWsRates(m, p)
    A <- matrix(c(-r[["kW"]] - r[["aWS"]], r[["aWS"]], r[["aSW"]], -r[["kS"]] - r[["aSW"]]), 2)
    out[, c(m$W, m$S)] <- cakeLin2(A, c(s[[m$W]], s[[m$S]]), times)
    return(out)
  }
  root <- m$root; mets <- m$comps[-1]
  kr <- cakeKinetics(m$type[[root]], root, p); x0 <- s[[root]]
  out[, root] <- kr$curve(times, x0)
  if (length(mets)) {
    # Metabolites by ODE; the root enters through its closed-form degradation rate.
    F <- cakeFlowMatrix(m, p)
    km <- lapply(mets, function(cn) cakeKinetics(m$type[[cn]], cn, p))
    fR <- F[root, mets]; fM <- F[mets, mets, drop = FALSE]
    func <- function(t, y, parms) {
      r <- vapply(seq_along(km), function(i) km[[i]]$rate(t, y[i]), 0)
      list(fR * kr$rate(t, kr$curve(t, x0)) + drop(r %*% fM) - r)
    }
    tt <- sort(unique(c(0, times)))
    sol <- cakeOde(unlist(s[mets]), tt, func, atol, if (m$type[[root]] == "HS") p[["tb"]] else numeric())
    out[, mets] <- sol[match(times, tt), , drop = FALSE]
  }
  out
}
