-- The smallest VMGold content for the README's example: purchases and spREPurchaseRegister.
CREATE TABLE UXPurchase (TranID INT, BranchID INT, TranDate TEXT, Amount REAL);
INSERT INTO UXPurchase VALUES (1, 10, '2024-04-05', 1000), (2, 20, '2024-04-20', 2500), (3, 20, '2024-05-02', 700), (4, 30, '2024-04-11', 900);
GO
-- Purchases in the branches of #TempBranchTable (all when none is given) dated StartDate to EndDate, per branch.
CREATE PROCEDURE spREPurchaseRegister @Tran, @Branch, @SalesChannel, @PrincipalBroker, @Customer, @Agency, @Scheme, @StartDate, @EndDate, @OrderBy, @Blank, @AMC AS
CREATE TEMP TABLE IF NOT EXISTS #TempBranchTable (LookUpID INT);
SELECT p.BranchID, COUNT(*) AS Purchases, SUM(p.Amount) AS Amount, @StartDate AS StartDate, @EndDate AS EndDate
FROM UXPurchase p
WHERE (@Branch = '' OR p.BranchID IN (SELECT LookUpID FROM #TempBranchTable)) AND p.TranDate BETWEEN @StartDate AND @EndDate
GROUP BY p.BranchID ORDER BY p.BranchID
