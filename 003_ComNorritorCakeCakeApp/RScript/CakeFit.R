# CakeFit.R - OLS, IRLS and MCMC fits. All three return an object of class "CakeFit".

cakeProgress <- function(...) { cat(..., "\n"); flush(stdout()) }

# Central-difference Jacobian of a vector function.
cakeJacobian <- function(f, x) {
  J <- NULL
  for (i in seq_along(x)) {
    h <- 1e-5 * max(abs(x[i]), 1e-3); xp <- xm <- x; xp[i] <- x[i] + h; xm[i] <- x[i] - h
    d <- (f(xp) - f(xm)) / (2 * h)
    J <- cbind(J, d)
  }
  J
}

# Checks the inputs and builds the problem: free items, bounds, prediction and residual functions.
cakeProblem <- function(model, observed, parms.ini, state.ini, lower = NULL, upper = NULL,
                        fixed_parms = NULL, fixed_initials = NULL, atol = 1e-8) {
  if (!inherits(model, "CakeModel")) stop("model must be created by CakeModel()")
  obs <- data.frame(name = as.character(observed$name), time = as.numeric(observed$time),
                    value = as.numeric(observed$value), stringsAsFactors = FALSE)
  obs <- obs[is.finite(obs$time) & is.finite(obs$value), ]
  if (!nrow(obs)) stop("no observed data")
  if (any(obs$time < 0)) stop("observation times must not be negative")
  if (!all(obs$name %in% model$comps)) stop("observed data for unknown compartment(s): ",
                                             paste(setdiff(obs$name, model$comps), collapse = ", "))
  miss <- c(setdiff(model$pnames, names(parms.ini)), setdiff(model$comps, names(state.ini)))
  if (length(miss)) stop("missing start values for: ", paste(miss, collapse = ", "))
  p0 <- unlist(parms.ini)[model$pnames]; s0 <- unlist(state.ini)[model$comps]
  bad <- c(p0, s0); bad <- names(bad)[!is.finite(bad)]
  if (length(bad)) stop("start values must be finite numbers: ", paste(bad, collapse = ", "))
  if (!is.numeric(atol) || !is.finite(atol) || atol <= 0) atol <- 1e-8
  # Free items keep the order in which the application sent them.
  freeS <- setdiff(intersect(names(state.ini), model$comps), fixed_initials)
  freeP <- setdiff(intersect(names(parms.ini), model$pnames), fixed_parms)
  fnames <- c(if (length(freeS)) paste0(freeS, "_0"), freeP)
  alt <- c(freeS, freeP)    # a state bound may also come under the bare state name
  bound <- function(b, def) {
    b <- unlist(b)
    v <- vapply(seq_along(fnames), function(i) {
      x <- if (fnames[i] %in% names(b)) b[[fnames[i]]] else if (alt[i] %in% names(b)) b[[alt[i]]] else def
      if (is.na(x)) stop("bound for ", fnames[i], " is not a number")
      x }, 0)
    setNames(v, fnames)
  }
  lo <- bound(lower, -Inf); up <- bound(upper, Inf)
  if (any(lo > up)) stop("lower bound above upper bound for: ", paste(fnames[lo > up], collapse = ", "))
  x0 <- setNames(c(s0[freeS], p0[freeP]), fnames); x0 <- pmin(pmax(x0, lo), up)
  tt <- sort(unique(c(0, obs$time))); idx <- cbind(match(obs$time, tt), match(obs$name, model$comps))
  pr <- list(model = model, obs = obs, p0 = p0, s0 = s0, freeS = freeS, freeP = freeP, fnames = fnames,
             lo = lo, up = up, x0 = x0, atol = atol)
  pr$unpack <- function(x) {
    p <- p0; s <- s0
    if (length(freeS)) s[freeS] <- x[seq_along(freeS)]
    if (length(freeP)) p[freeP] <- x[length(freeS) + seq_along(freeP)]
    list(p = p, s = s)
  }
  pr$predict <- function(x) { u <- pr$unpack(x); cakeSimulate(model, u$p, u$s, tt, atol)[idx] }
  # Penalties: 1000 * excess when a compartment's explicit flow fractions sum to more than 1.
  pr$penalty <- function(x) {
    p <- pr$unpack(x)$p
    v <- vapply(model$flows, function(fl) max(0, 1000 * (sum(p[fl$explicit]) - 1)), 0)
    if (length(v)) setNames(v, paste0("FF_", names(model$flows))) else numeric()
  }
  pr
}

# Least-squares optimisation with weights w (per observation); returns the free estimates.
cakeOptimise <- function(pr, x, w, maxiter, extra) {
  if (!length(x)) return(x)
  maxiter <- max(1, round(maxiter)); calls <- 0; best <- Inf
  res <- function(x) { r <- c(sqrt(w) * (pr$obs$value - pr$predict(x)), pr$penalty(x)); r[!is.finite(r)] <- 1e10; r }
  cost <- function(x) sum(res(x)^2)
  fn <- function(x) {
    r <- res(x); cst <- sum(r^2); calls <<- calls + 1
    if (cst < best) { best <<- cst; cakeProgress("Model cost at call ", calls, ": ", signif(cst, 8)) }
    r
  }
  lmfit <- function(x) {
    if (!requireNamespace("minpack.lm", quietly = TRUE) || length(res(x)) < length(x)) return(NULL)
    ctl <- minpack.lm::nls.lm.control(maxiter = min(1024, maxiter), ftol = 1e-12, ptol = 1e-12,
                                      maxfev = as.integer(min(1e6, 10 * maxiter * (length(x) + 1))))
    tryCatch(suppressWarnings(minpack.lm::nls.lm(x, pr$lo, pr$up, fn, function(x) cakeJacobian(res, x),
                                                 control = ctl)$par), error = function(e) NULL)
  }
  xl <- lmfit(x)
  if (is.null(xl) || extra) {
    # Extra solver: a PORT (nlminb) pass from the best point so far, then Levenberg-Marquardt again.
    xs <- if (is.null(xl)) x else xl
    o <- tryCatch(nlminb(xs, function(x) sum(fn(x)^2), lower = pr$lo, upper = pr$up,
                         control = list(iter.max = maxiter, eval.max = 2 * maxiter, rel.tol = 1e-14)),
                  error = function(e) NULL)
    if (!is.null(o) && is.finite(o$objective) && o$objective <= cost(xs)) xs <- o$par
    x2 <- lmfit(xs); if (!is.null(x2) && cost(x2) <= cost(xs)) xs <- x2
    xl <- xs
  }
  setNames(xl, names(x))
}

# Builds the fit object: estimates, standard errors, p-values, confidence intervals, correlation.
cakeFitObject <- function(pr, x, w, sigma, method, chain = NULL) {
  obs <- pr$obs; n <- nrow(obs); np <- length(x); df <- n - np
  pred <- pr$predict(x); wssr <- sum(w * (obs$value - pred)^2)
  rse <- if (df > 0) sqrt(wssr / df) else NaN
  est <- x; se <- rep(NA_real_, np); ci <- matrix(NA_real_, np, 4); cor <- matrix(NA_real_, np, np)
  if (np && is.null(chain) && df > 0) {
    J <- cakeJacobian(function(x) sqrt(w) * pr$predict(x), x)
    cv <- tryCatch(solve(crossprod(J)) * rse^2, error = function(e) NULL)
    if (!is.null(cv) && all(is.finite(cv)) && all(diag(cv) >= 0)) {
      se <- sqrt(diag(cv)); cor <- suppressWarnings(cov2cor(cv))
      q <- qt(c(0.95, 0.975), df)
      ci <- cbind(est - q[1] * se, est + q[1] * se, est - q[2] * se, est + q[2] * se)
    }
  }
  if (!is.null(chain)) {       # MCMC: posterior summaries
    se <- apply(chain, 2, sd); cor <- suppressWarnings(cor(chain))
    qs <- apply(chain, 2, quantile, c(0.05, 0.95, 0.025, 0.975)); ci <- t(qs)
  }
  tv <- est / se; pv <- if (df > 0) pt(tv, df, lower.tail = FALSE) else rep(NA_real_, np)
  dimnames(cor) <- list(names(x), names(x))
  u <- pr$unpack(x)
  structure(list(problem = pr, model = pr$model, obs = obs, par = u$p, state = u$s, est = est, se = se,
                 tvalue = tv, pvalue = pv, ci = ci, cor = cor, df = df, wssr = wssr, rse = rse,
                 pred = pred, sigma = sigma, penalties = pr$penalty(x), method = method),
            class = "CakeFit")
}

CakeOlsFit <- function(model, observed, parms.ini, state.ini, lower = NULL, upper = NULL, fixed_parms = NULL,
                       fixed_initials = NULL, atol = 1e-8, useExtraSolver = FALSE, control = list()) {
  pr <- cakeProblem(model, observed, parms.ini, state.ini, lower, upper, fixed_parms, fixed_initials, atol)
  maxiter <- if (is.null(control$maxiter)) 100 else control$maxiter
  w <- rep(1, nrow(pr$obs))
  x <- cakeOptimise(pr, pr$x0, w, maxiter, isTRUE(useExtraSolver))
  cakeFitObject(pr, x, w, rep(1, nrow(pr$obs)), "OLS")
}

# IRLS: one error variance per observed compartment; weights are rescaled so that the first
# observed compartment has weight 1 (for a single compartment the cost is the plain SSR).
CakeIrlsFit <- function(model, observed, parms.ini, state.ini, lower = NULL, upper = NULL, fixed_parms = NULL,
                        fixed_initials = NULL, atol = 1e-8, useExtraSolver = FALSE, control = list()) {
  pr <- cakeProblem(model, observed, parms.ini, state.ini, lower, upper, fixed_parms, fixed_initials, atol)
  maxiter <- if (is.null(control$maxiter)) 100 else control$maxiter
  ic <- control$irls.control; maxIter <- if (is.null(ic$maxIter)) 10 else ic$maxIter
  tol <- if (is.null(ic$tol)) 1e-5 else ic$tol
  obs <- pr$obs; vars <- intersect(model$comps, obs$name)
  floor <- 1e-20 * max(1, mean(obs$value^2))
  s2 <- setNames(rep(1, length(vars)), vars); w <- rep(1, nrow(obs)); x <- pr$x0
  for (i in seq_len(max(1, maxIter))) {
    x <- cakeOptimise(pr, x, w, maxiter, isTRUE(useExtraSolver))
    r <- obs$value - pr$predict(x)
    s2new <- pmax(tapply(r^2, obs$name, mean)[vars], floor)
    diff <- max(abs(s2new / s2 - 1)); s2 <- s2new
    w <- unname(s2[[1]] / s2[obs$name])
    cakeProgress("IRLS iteration at", i, "; Diff in error variance", signif(diff, 6))
    if (!is.finite(diff) || diff < tol) break
  }
  cakeFitObject(pr, x, w, unname(sqrt(s2[obs$name])), "IRLS")
}

# MCMC: least-squares fit first, then an adaptive random-walk Metropolis sampler on the free items
# (Gaussian likelihood with the error variance of the least-squares fit, flat priors within bounds).
CakeMcmcFit <- function(model, observed, parms.ini, state.ini, lower = NULL, upper = NULL, fixed_parms = NULL,
                        fixed_initials = NULL, seed = NULL, niter = 1000, atol = 1e-8, useExtraSolver = FALSE,
                        control = list()) {
  pr <- cakeProblem(model, observed, parms.ini, state.ini, lower, upper, fixed_parms, fixed_initials, atol)
  if (is.null(seed) || !is.finite(seed)) { set.seed(NULL); seed <- sample.int(1e7, 1) }
  seed <- as.integer(round(seed))
  cat("Random Seed:", format(seed, scientific = FALSE), "\n"); flush(stdout())
  set.seed(seed)
  maxiter <- if (is.null(control$maxiter)) 100 else control$maxiter
  w <- rep(1, nrow(pr$obs)); x <- cakeOptimise(pr, pr$x0, w, maxiter, isTRUE(useExtraSolver))
  d <- length(x); niter <- max(10, round(niter))
  if (!d) return(cakeFitObject(pr, x, w, w, "MCMC"))
  cost <- function(x) { r <- c(pr$obs$value - pr$predict(x), pr$penalty(x)); if (all(is.finite(r))) sum(r^2) else Inf }
  c0 <- cost(x); n <- nrow(pr$obs)
  s2 <- max(c0 / max(1, n - d), 1e-12 * max(1, mean(pr$obs$value^2)))
  ols <- cakeFitObject(pr, x, w, w, "OLS")
  S <- if (all(is.finite(ols$se))) diag(ols$se, d) %*% ols$cor %*% diag(ols$se, d) else diag((0.01 * pmax(abs(x), 1e-3))^2, d)
  S <- S * 2.38^2 / d; burn <- niter %/% 4; every <- max(1, niter %/% 50)
  chain <- matrix(NA_real_, niter, d, dimnames = list(NULL, names(x))); ll <- -c0 / (2 * s2); acc <- 0
  cholS <- function(S) tryCatch(chol(S), error = function(e) diag(sqrt(pmax(diag(S), 1e-300)), d))
  L <- cholS(S)
  for (i in seq_len(niter)) {
    y <- x + drop(rnorm(d) %*% L)
    if (all(y >= pr$lo & y <= pr$up)) {
      lly <- -cost(y) / (2 * s2)
      if (is.finite(lly) && log(runif(1)) < lly - ll) { x <- y; ll <- lly; acc <- acc + 1 }
    }
    chain[i, ] <- x
    # Adapt the proposal to the chain's covariance during burn-in.
    if (i <= burn && i %% 100 == 0 && i >= 200) {
      C <- cov(chain[(i %/% 2):i, , drop = FALSE])
      if (all(is.finite(C)) && all(diag(C) > 0)) L <- cholS(C * 2.38^2 / d + diag(1e-12 * pmax(abs(x), 1e-6)^2, d))
    }
    if (i %% every == 0) cakeProgress("MCMC Call no.", i)
  }
  post <- chain[(burn + 1):niter, , drop = FALSE]
  cakeFitObject(pr, setNames(colMeans(post), names(x)), w, rep(sqrt(s2), n), "MCMC", chain = post)
}
